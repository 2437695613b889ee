/*
 * Declares P/Invoke bindings to kernel32 for opening another process and reading or writing its
 * memory.
 */
using System.Runtime.InteropServices;

namespace SYRIRIA
{
    class ProcessMemoryReaderApi
    {
        public const uint PROCESS_VM_OPERATION = 0x0008;
        public const uint PROCESS_VM_READ = 0x0010;
        public const uint PROCESS_VM_WRITE = 0x0020;
        /// <summary>
        /// The returned handle must be released with CloseHandle; the constants above are access
        /// rights OR-ed into dwDesiredAccess.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll")]
        public static extern int CloseHandle(System.IntPtr hObject);

        /// <summary>
        /// Returns nonzero on success; SetLastError lets Marshal.GetLastWin32Error report the
        /// failure reason.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ReadProcessMemory(System.IntPtr hProcess, System.IntPtr lpBaseAddress, [In, Out] byte[] buffer, uint size, out System.IntPtr lpNumberOfBytesRead);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int WriteProcessMemory(System.IntPtr hProcess, System.IntPtr lpBaseAddress, [In] byte[] buffer, uint size, out System.IntPtr lpNumberOfBytesWritten);
    }
}
