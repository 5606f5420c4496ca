/*
 * Splits a command-line string into arguments with the Windows shell parser and copies them into a
 * managed array.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                int numArgs;
                // The returned block holds numArgs string pointers and must be released with
                // LocalFree.
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                var result = new string[numArgs];
                // Pointer size is 4 or 8 depending on process bitness, so on 64-bit the third
                // pointer (index 2) is read at byte offset 16.
                int pointerSize = Marshal.SizeOf(typeof(IntPtr));
                for (int index = 0; index < numArgs; index++)
                {
                    IntPtr argument = Marshal.ReadIntPtr(argv, index * pointerSize);
                    result[index] = Marshal.PtrToStringUni(argument);
                }
                return result;
            }
            finally
            {
                // This runs in finally, so the native block is released even if copying a string
                // throws.
                _LocalFree(argv);
            }
        }

        public delegate IntPtr MessageHandler(Wm uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
