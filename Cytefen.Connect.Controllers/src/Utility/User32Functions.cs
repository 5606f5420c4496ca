using System;
using System.Runtime.InteropServices;

namespace Cytefen.Connect.Common.Utility
{
    /// <summary>
    /// user32.dll calls used to place dialogs over a native (Outlook) window.
    /// </summary>
    public static class User32Functions
    {
        /// <summary>
        /// Window rectangle in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
    }
}
