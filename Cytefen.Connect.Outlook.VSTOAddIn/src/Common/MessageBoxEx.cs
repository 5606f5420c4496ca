using System.Windows.Forms;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Common
{
    /// <summary>
    /// Message boxes owned by the task pane, so they open in front of the Outlook window the pane is in.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption = "")
        {
            return MessageBox.Show(owner, text, caption);
        }
    }
}
