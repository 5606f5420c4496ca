namespace Microsoft.Shell
{
    /// <summary>
    /// Win32 window messages (WM_*) as received by NativeMethods.MessageHandler. This program
    /// handles no message by name, so none is listed.
    /// </summary>
    internal enum Wm
    {
    }
}
