/*
 * Opens one of the board's stream drivers by name, such as "ADC1:", and talks to it through
 * coredll.dll. Each call returns 1 on success and 0 otherwise.
 */
using System;
using System.Runtime.InteropServices;

namespace Galvefen
{
    /// <summary>
    /// Wraps one stream-driver handle. Open stores the handle that CreateFile returns,
    /// DeviceIoControl sends requests on it, and Close releases it and resets it. Open must succeed
    /// before DeviceIoControl is used, while CTL_CODE needs no handle and only builds the request
    /// code to pass in.
    /// </summary>
    public class DeviceDriverAccess
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        private const int FILE_DEVICE_UNKNOWN = 0x22;
        private const int METHOD_BUFFERED = 0;
        private const int FILE_ANY_ACCESS = 0;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Starting at the invalid value lets Close run before Open without calling CloseHandle.
        /// </summary>
        private IntPtr handle = INVALID_HANDLE_VALUE;

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("coredll.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode, byte[] lpInBuffer, int nInBufferSize,
            byte[] lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("coredll.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        public int Open(string name)
        {
            handle = CreateFile(name, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            // CreateFile reports failure as INVALID_HANDLE_VALUE (-1), not zero, so that is the
            // value tested.
            return (handle == INVALID_HANDLE_VALUE) ? 0 : 1;
        }

        public void Close()
        {
            if (handle != INVALID_HANDLE_VALUE)
                CloseHandle(handle);
            // Resetting the field lets a second Close skip CloseHandle.
            handle = INVALID_HANDLE_VALUE;
        }

        public int CTL_CODE(int function)
        {
            // For example, function 1 gives (0x22 << 16) | (1 << 2) = 0x220004, because the access
            // and method bits are both zero.
            return (FILE_DEVICE_UNKNOWN << 16) | (FILE_ANY_ACCESS << 14) | (function << 2) | METHOD_BUFFERED;
        }

        public int DeviceIoControl(int code, byte[] inBuffer, byte[] outBuffer, ref int bytesReturned)
        {
            // Both buffer sizes come from the arrays' Length, and bytesReturned receives the count
            // the driver reports.
            return DeviceIoControl(handle, code, inBuffer, inBuffer.Length, outBuffer, outBuffer.Length,
                ref bytesReturned, IntPtr.Zero) ? 1 : 0;
        }
    }
}
