/*
 * Declares P/Invoke bindings to kernel32 for opening a process by id, reading and writing its
 * memory, and closing the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace SYRIRIA
{
    class ProcessMemoryReaderApi
    {
        /// <summary>
        /// These access rights are ORed together into dwDesiredAccess for OpenProcess.
        /// </summary>
        public const UInt32 PROCESS_VM_OPERATION = 0x0008;
        public const UInt32 PROCESS_VM_READ = 0x0010;
        public const UInt32 PROCESS_VM_WRITE = 0x0020;

        /// <summary>
        /// A zero handle means failure, and a valid handle must be released with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(UInt32 dwDesiredAccess,
            Int32 bInheritHandle, UInt32 dwProcessId);

        [DllImport("kernel32.dll")]
        public static extern Int32 CloseHandle(IntPtr hObject);
        
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a call returned zero.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Int32 ReadProcessMemory(IntPtr hProcess, 
            IntPtr lpBaseAddress, [In][Out] byte[] buffer, UInt32 size, 
            out IntPtr lpNumberOfBytesRead);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Int32 WriteProcessMemory(IntPtr hProcess, 
            IntPtr lpBaseAddress, [In] byte[] buffer, UInt32 size, 
            out IntPtr lpNumberOfBytesWritten);
    }
}
