using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Places the add-in's own WPF dialogs over the Outlook window they were opened from.
    /// </summary>
    public static class WpfDialogHelper
    {
        /// <summary>
        /// Makes the process's main window (Outlook) the owner of the dialog and centres the dialog
        /// on it. When the process has no main window, the native window hosting the element that
        /// opened the dialog is used; with neither, the dialog opens in the middle of the screen.
        /// </summary>
        public static void CenterDialogOnProcessWindow(Window dialog, FrameworkElement openedFrom)
        {
            var ownerHandle = Process.GetCurrentProcess().MainWindowHandle;
            if (ownerHandle == IntPtr.Zero && openedFrom != null && PresentationSource.FromVisual(openedFrom) is HwndSource hostSource)
            {
                ownerHandle = hostSource.Handle;
            }

            if (ownerHandle == IntPtr.Zero)
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }

            new WindowInteropHelper(dialog).Owner = ownerHandle;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
