namespace AnySerialPort
{
    using System.Security.Permissions;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed interop code.
    /// </summary>
    internal class NativeMethods
    {

        /// <summary>
        /// Returns the thread ID for the current thread.
        /// </summary>
        /// <returns>Thread ID.</returns>
        [DllImport("Kernel32", EntryPoint = "GetCurrentThreadId", ExactSpelling = true)]
        internal static extern int GetCurrentWin32ThreadId();
    }
}
