/*
 * Restarts or powers down the machine on behalf of the current process. Reboot and Shutdown follow
 * the same steps: open the process token, look up the LUID of SeShutdownPrivilege, enable that
 * privilege in the token, then call ExitWindowsEx. ExitWindowsEx needs the privilege enabled
 * before it will shut down or reboot. The two methods differ only in the flags they pass.
 */
namespace Albeno.Pos.Agents {
    using System;
    using System.Runtime.InteropServices;

    class Windows {
        const int SE_PRIVILEGE_ENABLED = 0x00000002;
        const int TOKEN_QUERY = 0x00000008;
        const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        const int EWX_LOGOFF = 0x00000000;
        const int EWX_SHUTDOWN = 0x00000001;
        const int EWX_REBOOT = 0x00000002;
        const int EWX_FORCE = 0x00000004;
        const int EWX_POWEROFF = 0x00000008;
        const int EWX_FORCEIFHUNG = 0x00000010;

        /// <summary>
        /// The layout of TOKEN_PRIVILEGES with one entry. Pack = 1 keeps the 64-bit LUID at offset
        /// 4, as in the native struct, instead of moving it to offset 8, which would make the
        /// struct 24 bytes instead of 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct TokPriv1Luid {
            public int Count;
            public long Luid;
            public int Attr;
        };

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool ExitWindowsEx(int flg, int rea);

        public static bool Reboot() {
            bool ok;
            TokPriv1Luid tp;
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;
            ok = OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
            // A Count of 1 tells AdjustTokenPrivileges that exactly one LUID and attribute pair
            // follows.
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = SE_PRIVILEGE_ENABLED;
            ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
            // A length of zero together with null previous-state pointers means the earlier
            // privilege state is not returned.
            ok = AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            // The method returns this call's result alone; each earlier value of ok is overwritten
            // before it is read.
            ok = ExitWindowsEx(EWX_REBOOT, 0);
            return ok;
        }

        public static bool Shutdown() {
            bool ok;
            TokPriv1Luid tp;
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;
            ok = OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = SE_PRIVILEGE_ENABLED;
            ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
            ok = AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            // Unlike Reboot, this adds EWX_FORCEIFHUNG (0x11 in total), so applications that do
            // not respond are closed by force.
            ok = ExitWindowsEx(EWX_SHUTDOWN | EWX_FORCEIFHUNG, 0);
            return ok;
        }
    }
}
