namespace De.Lantavo.Common.SystemTool {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Starts a process in the interactive session with the rights of that session's logon process,
    /// so that a service can start a program on the user's desktop without a UAC prompt.
    /// </summary>
    public static class LantavoApplicationLoader
    {
        #region Windows API

        /// <summary>
        /// The process information returned by CreateProcessAsUser.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SECURITY_ATTRIBUTES
        {
            public int Length;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        private const uint MAXIMUM_ALLOWED = 0x2000000;
        private const uint TOKEN_DUPLICATE = 0x0002;
        private const int SecurityIdentification = 1;
        private const int TokenPrimary = 1;
        private const uint NORMAL_PRIORITY_CLASS = 0x0020;
        private const uint CREATE_NEW_CONSOLE = 0x0010;

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingTokenHandle, uint dwDesiredAccess, ref SECURITY_ATTRIBUTES lpThreadAttributes,
            int impersonationLevel, int dwTokenType, out IntPtr duplicateTokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine, ref SECURITY_ATTRIBUTES lpProcessAttributes,
            ref SECURITY_ATTRIBUTES lpThreadAttributes, bool bInheritHandle, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        #endregion // Windows API

        #region Methods

        /// <summary>
        /// Starts a process on the desktop of the active console session with the token of its logon process.
        /// </summary>
        /// <param name="commandLine">The program to start and its arguments.</param>
        /// <param name="procInfo">The information about the started process.</param>
        /// <returns>True if the process was created.</returns>
        /// <exception cref="Win32Exception">The logon process or its token cannot be opened.</exception>
        public static bool StartProcessAndBypassUAC(string commandLine, out PROCESS_INFORMATION procInfo)
        {
            procInfo = new PROCESS_INFORMATION();
            IntPtr hProcess = IntPtr.Zero;
            IntPtr hToken = IntPtr.Zero;
            IntPtr hUserTokenDup = IntPtr.Zero;

            uint sessionId = WTSGetActiveConsoleSessionId();
            Process winlogon = Process.GetProcessesByName("winlogon").FirstOrDefault(p => (uint)p.SessionId == sessionId);
            if (winlogon == null)
            {
                throw new Win32Exception(LantavoNewToolsPortable.ExceptionFormat("No logon process found in session {0}.", sessionId));
            }

            try
            {
                hProcess = OpenProcess(MAXIMUM_ALLOWED, false, (uint)winlogon.Id);
                if (hProcess == IntPtr.Zero || !OpenProcessToken(hProcess, TOKEN_DUPLICATE, out hToken))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
                sa.Length = Marshal.SizeOf(sa);
                if (!DuplicateTokenEx(hToken, MAXIMUM_ALLOWED, ref sa, SecurityIdentification, TokenPrimary, out hUserTokenDup))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                STARTUPINFO si = new STARTUPINFO();
                si.cb = Marshal.SizeOf(si);
                si.lpDesktop = @"winsta0\default";

                return CreateProcessAsUser(hUserTokenDup, null, commandLine, ref sa, ref sa, false, NORMAL_PRIORITY_CLASS | CREATE_NEW_CONSOLE,
                    IntPtr.Zero, null, ref si, out procInfo);
            }
            finally
            {
                foreach (IntPtr handle in new[] { hUserTokenDup, hToken, hProcess }.Where(h => h != IntPtr.Zero))
                {
                    CloseHandle(handle);
                }
            }
        }

        #endregion // Methods
    }
}
