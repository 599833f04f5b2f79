using System;
using Microsoft.Win32.SafeHandles;
using com.mivenia.stubs;

namespace com.mivenia.gfx.main
{
    /// <summary>
    /// The mailslot functions of the operating system, here those of the mailslot stand-in.
    /// </summary>
    public static class External
    {
        public static SafeFileHandle CreateMailslot(string name, int maxMessageSize, int readTimeout, IntPtr securityAttributes)
        {
            return Mailslots.CreateMailslot(name);
        }

        /// <summary>
        /// The results of Mailslots.GetMailslotInfo only fill nextSize and messageCount.
        /// maxMessageSize always comes back as zero and readTimeout as -1, whatever arguments the
        /// slot was created with. The bool is passed through unchanged.
        /// </summary>
        public static bool GetMailslotInfo(SafeFileHandle mailslot, out IntPtr maxMessageSize, out IntPtr nextSize, out IntPtr messageCount, out IntPtr readTimeout)
        {
            int size, count;
            bool result = Mailslots.GetMailslotInfo(mailslot, out size, out count);
            maxMessageSize = IntPtr.Zero;
            nextSize = new IntPtr(size);
            messageCount = new IntPtr(count);
            readTimeout = new IntPtr(-1);
            return result;
        }

        public static SafeFileHandle CreateFile(string name, uint access, uint share, uint securityAttributes, uint creation, uint flags, int template)
        {
            return Mailslots.CreateFile(name);
        }

        public static bool CloseHandle(SafeFileHandle handle)
        {
            return Mailslots.CloseHandle(handle);
        }
    }
}
