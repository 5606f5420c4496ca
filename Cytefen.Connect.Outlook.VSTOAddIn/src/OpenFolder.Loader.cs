using System;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The pane's loader around the open-folder view's queries (as Settings, AboutUsModal and CreateCaseModal do),
    /// and the notice to the pane that the log history must be reloaded.
    /// </summary>
    public partial class OpenFolder
    {
        private void ShowProgressBar()
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
        }

        private void HideProgressBar()
        {
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// After a file or folder was deleted or renamed, the log history is stale: tells the pane
        /// (LogHistoryCacheClearEvent, as OpenFolder.xaml.cs raises it) to reload it.
        /// </summary>
        private void LogHistoryCacheClear(EventArgs e)
        {
            LogHistoryCacheClearEvent?.Invoke(this, e);
        }
    }
}
