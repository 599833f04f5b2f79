// Stand-in for the mailslot functions of Windows' kernel32, which this machine does not have.
// A slot is a folder under the temp folder ("\\.\mailslot\BACK\abc" is mailslot/BACK/abc) that
// holds one file per message. The slot's owner reads through a FIFO in that folder: the next
// message is put into it once the one before has been read, so that a read gets one whole
// message. A writer's message is posted into the slot at its next call of these functions.
// Sizes are counted in characters, as in Windows' single-byte default encoding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace com.mivenia.stubs
{
    public static class Mailslots
    {
        private const int FionRead = 0x541B;
        private const int ReadOnlyNonBlocking = 0x800;
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "mailslot");
        private static readonly List<Slot> s_slots = new List<Slot>();
        private static readonly List<Tuple<FileStream, string, int>> s_staged = new List<Tuple<FileStream, string, int>>();
        private static long s_counter;

        private class Slot
        {
            internal string Folder;
            internal FileStream Writer;
            internal FileStream Reader;
            internal int Probe;
            internal string Fed;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int mkfifo(string path, uint mode);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern int ioctl(int fd, int request, out int value);

        [DllImport("libc")]
        private static extern int close(int fd);

        private static string Folder(string name)
        {
            string path = name.Replace('\\', '/');
            const string prefix = "//./mailslot/";
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("no mailslot: " + name);
            return Path.Combine(Root, path.Substring(prefix.Length));
        }

        public static SafeFileHandle CreateMailslot(string name)
        {
            lock (s_slots)
            {
                var slot = new Slot { Folder = Folder(name) };
                Directory.CreateDirectory(slot.Folder);
                foreach (string old in Directory.GetFiles(slot.Folder, "*.msg")) File.Delete(old);
                string fifo = Path.Combine(slot.Folder, ".fifo");
                File.Delete(fifo);
                if (mkfifo(fifo, Convert.ToUInt32("600", 8)) != 0) throw new IOException("mkfifo " + fifo + ": " + Marshal.GetLastWin32Error());
                slot.Writer = new FileStream(fifo, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                slot.Reader = new FileStream(fifo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                slot.Probe = open(fifo, ReadOnlyNonBlocking);
                s_slots.Add(slot);
                return slot.Reader.SafeFileHandle;
            }
        }

        /// <summary>
        /// The number of messages waiting and the size of the next one.
        /// </summary>
        public static bool GetMailslotInfo(SafeFileHandle handle, out int nextSize, out int messageCount)
        {
            nextSize = messageCount = 0;
            Post();
            lock (s_slots)
            {
                Slot slot = s_slots.FirstOrDefault(s => s.Reader.SafeFileHandle == handle);
                if (slot == null || handle.IsClosed) return false;
                int unread;
                if (slot.Fed != null && ioctl(slot.Probe, FionRead, out unread) == 0 && unread == 0) slot.Fed = null;
                List<string> messages = Directory.GetFiles(slot.Folder, "*.msg").OrderBy(f => f, StringComparer.Ordinal).ToList();
                if (slot.Fed == null && messages.Count > 0)
                {
                    byte[] message = File.ReadAllBytes(messages[0]);
                    File.Delete(messages[0]);
                    messages.RemoveAt(0);
                    slot.Fed = new StreamReader(new MemoryStream(message), Encoding.Default, true).ReadToEnd();
                    slot.Writer.Write(message, 0, message.Length);
                    slot.Writer.Flush();
                }
                nextSize = slot.Fed == null ? 0 : slot.Fed.Length;
                messageCount = messages.Count + (slot.Fed == null ? 0 : 1);
                return true;
            }
        }

        /// <summary>
        /// A handle to write one message into an existing slot; invalid when there is no such slot.
        /// </summary>
        public static SafeFileHandle CreateFile(string name)
        {
            Post();
            string folder = Folder(name);
            if (!Directory.Exists(folder)) return new SafeFileHandle(new IntPtr(-1), false);
            string staged = Path.Combine(folder, string.Format("{0:D20}-{1}-{2}.part", DateTime.UtcNow.Ticks, System.Diagnostics.Process.GetCurrentProcess().Id, ++s_counter));
            var stream = new FileStream(staged, FileMode.CreateNew, FileAccess.Write);
            lock (s_staged) s_staged.Add(Tuple.Create(stream, staged, Thread.CurrentThread.ManagedThreadId));
            return stream.SafeFileHandle;
        }

        public static bool CloseHandle(SafeFileHandle handle)
        {
            lock (s_slots)
            {
                Slot slot = s_slots.FirstOrDefault(s => s.Reader.SafeFileHandle == handle);
                if (slot == null) return false;
                s_slots.Remove(slot);
                close(slot.Probe);
                slot.Reader.Dispose();
                slot.Writer.Dispose();
                File.Delete(Path.Combine(slot.Folder, ".fifo"));
                return true;
            }
        }

        /// <summary>
        /// The messages written since the last call become visible to their slots, but for those
        /// that another thread has opened and not yet written.
        /// </summary>
        private static void Post()
        {
            lock (s_staged)
            {
                foreach (Tuple<FileStream, string, int> staged in s_staged.Where(s => s.Item3 == Thread.CurrentThread.ManagedThreadId || new FileInfo(s.Item2).Length > 0).ToList())
                {
                    staged.Item1.Dispose();
                    if (File.Exists(staged.Item2)) File.Move(staged.Item2, Path.ChangeExtension(staged.Item2, ".msg"));
                    s_staged.Remove(staged);
                }
            }
        }
    }
}
