using System;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The home screen's search panel (TopBarAndContainer.ucSearch). Its view is not in the first commit: written
    /// from the container's and the pane's calls. Enter in the search box asks to search the term
    /// (NavigateFromHomeSearchEvent with MultipleMailUploadEventArgs.SearchText, as the pane reads it); the other
    /// events have no trigger of their own here and stay declared.
    /// </summary>
    public partial class SearchPanel : UserControl
    {
        public event EventHandler CollapseTaskPaneEvent;
        public event EventHandler FailureMessageEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEventFromStackPanel;
        public event EventHandler HideAllAndShowOpenLibraryViewEvent;
        public event EventHandler HideAllAndShowOpenSiteViewEvent;
        public event EventHandler HideProgressbarEvent;
        public event EventHandler LogHistoryCacheClearEvent;
        public event EventHandler MultipleMailUploadEvent;
        public event EventHandler NavigateFromHomeSearchEvent;
        public event EventHandler QuickAccessCacheClearEvent;
        public event EventHandler RefreshHomeScreenEvent;
        public event EventHandler SelectNotificationBottomBarEvent;
        public event EventHandler ShowHideSearchControls;
        public event EventHandler ShowProgressbarEvent;
        public event EventHandler SuccessMessageEvent;

        public SearchPanel()
        {
            InitializeComponent();
        }

        private void GrdSearchBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || string.IsNullOrWhiteSpace(grdSearchBox.SearchTermText))
            {
                return;
            }

            e.Handled = true;
            NavigateFromHomeSearchEvent?.Invoke(this, new MultipleMailUploadEventArgs { SearchText = grdSearchBox.SearchTermText.Trim() });
        }
    }
}
