// Stand-in for the main mivenia program's side of the Gfx kernel, which is not part of this
// project: creates the reply slot BACK\NAME, writes one request to the kernel's slot NAME and
// prints the reply.  GfxClient NAME REQUEST [SECONDS]
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace com.mivenia.stubs
{
    public static class GfxClient
    {
        public static int Main(string[] args)
        {
            SafeFileHandle back = Mailslots.CreateMailslot(@"\\.\mailslot\BACK\" + args[0]);
            try
            {
                SafeFileHandle request = Mailslots.CreateFile(@"\\.\mailslot\" + args[0]);
                if (request.IsInvalid)
                {
                    Console.Error.WriteLine("Der Gfx Kernel " + args[0] + " läuft nicht.");
                    return 2;
                }
                using (var writer = new StreamWriter(new FileStream(request, FileAccess.Write), Encoding.Default))
                {
                    writer.Write(args[1]);
                }
                DateTime end = DateTime.Now.AddSeconds(args.Length > 2 ? int.Parse(args[2]) : 60);
                int size, count;
                while (Mailslots.GetMailslotInfo(back, out size, out count) && count == 0 && DateTime.Now < end)
                    Thread.Sleep(50);
                if (count == 0)
                {
                    Console.Error.WriteLine("Keine Antwort.");
                    return 1;
                }
                var reply = new char[size];
                var reader = new StreamReader(new FileStream(new SafeFileHandle(back.DangerousGetHandle(), false), FileAccess.Read), Encoding.Default);
                reader.Read(reply, 0, size);
                Console.WriteLine(new string(reply));
                return 0;
            }
            finally
            {
                Mailslots.CloseHandle(back);
            }
        }
    }
}
