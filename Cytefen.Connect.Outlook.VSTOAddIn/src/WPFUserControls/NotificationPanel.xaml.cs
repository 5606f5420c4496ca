/*
 * Runs the unlogged-email panel, where a Telerik RadGridView named UnloggedMailResult lists mails
 * and the handlers keep the selected mail ids in Globals.ThisAddIn.TpControl.ListUnloggedMaildIds.
 * The handlers also switch between the select-all and selected-all images and raise events telling
 * listeners whether one mail or several are selected. Marking as read passes ids to
 * NotificationController.RemoveSelectedMail, fetches the list again and hands it to
 * CytefenCommon.ReloadUnloggedMail on the UI thread. Rows can start a drag carrying their mail id
 * and show a mark-as-read strip while hovered. The shared id list is the state most handlers read,
 * clear or replace, and ProcessFirstItemUnoggedMail acts only when it holds exactly one id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Cytefen.Connect.Context;
using Cytefen.Connect.Outlook.VSTOAddIn;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using System.Linq;
using Telerik.Windows.Data;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// Interaction logic for NotificationPanel.xaml
    /// </summary>
    public partial class NotificationPanel : UserControl
    {
        #region Fields
        /// <summary>
        /// Represents the current panel start point 
        /// </summary>
        public Point StartPoint = new Point();

        /// <summary>
        /// The tenant URL is copied once when the control is constructed, so this instance does not
        /// see later changes to the context's TenantUrl.
        /// </summary>
        private readonly string _tenantUrl = CytefenConnectContext.Instance.TenantUrl;

        /// <summary>
        /// Create instance of UnloggedMailsController
        /// </summary>
        public UnloggedEmailsViewModel UnloggedEmailsViewModel { get; } = new UnloggedEmailsViewModel();

        /// <summary>
        /// Create instance of EmailStatusTextViewModel
        /// </summary>
        public ViewModel.EmailStatusTextViewModel EmailStatusTextViewModel { get; } = new ViewModel.EmailStatusTextViewModel();

        /// <summary>
        /// Set to true when two or more mails are selected and to false when exactly one is; a
        /// selection change that yields no ids leaves it unchanged.
        /// </summary>
        public bool IsMultipleSelected = false;

        /// <summary>
        /// The logger is static, so all panels share one logger, and each new panel replaces it in
        /// its constructor.
        /// </summary>
        private static ILogger _logger;

        #endregion

        #region Events

        /// <summary>
        /// Raised through ShowSelectedMailDetails with an EmailLogEventArgs carrying the single
        /// selected mail id.
        /// </summary>
        public event EventHandler NotificationEmailClickEvent;

        public event EventHandler LoggedNotificationMessageEvent;

        /// <summary>
        /// Raised together with ShowMultipleLogEmailEvent whenever two or more mails end up
        /// selected.
        /// </summary>
        public event EventHandler HideRecommmendationEvent;

        /// <summary>
        /// Raised together with ShowLogEmailEvent when exactly one mail is selected.
        /// </summary>
        public event EventHandler ShowRecommendationEvent;

        public event EventHandler ShowMultipleLogEmailEvent;

        public event EventHandler ShowLogEmailEvent;

        /// <summary>
        /// In this file it is raised only from the selection-change handler, and only when two or
        /// more ids are selected.
        /// </summary>
        public event EventHandler EmaiLogSuccessEvent;

        #endregion

        #region Cstor

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationPanel"/> class.
        /// </summary>
        public NotificationPanel()
        {
            // The XAML elements must be built before any handler runs, because every handler
            // reaches named elements such as UnloggedMailResult.
            InitializeComponent();

            // Serilog Logger Help Initialise here
            _logger = SerilogLogger.CreateLogger<NotificationPanel>();
        } 
        #endregion

        #region Event Handling

        /// <summary>
        /// Called when [MarkAsReadItemLevel mouse left button  down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private async void MarkAsReadItemLevel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The clicked strip's parent Grid holds a TextBlock named grdResultMailID whose text
            // is the mail id; the casts throw if the template nesting differs.
            string unloggedMailId = ((TextBlock)((Grid)((sender as StackPanel).Parent)).FindName("grdResultMailID")).Text;
            Controller.NotificationController.RemoveSelectedMail(new List<string>() { unloggedMailId });
            var refreshUnloggedMaill = Controller.NotificationController.GetUnloggedMailsXmlToList();

            // Invoke runs synchronously on the UI thread, so the grid is reloaded and the images
            // are updated before the handler marks the event handled.
            Dispatcher?.Invoke(new Action(() =>
            {
                Common.CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, true);
                IList<Telerik.Windows.Controls.GridViewCellInfo> lstCells = UnloggedMailResult.SelectedCells;
                if (UnloggedMailResult.Items.Count > 0)
                {
                    // The selected-all image shows only when every item has a selected cell, e.g.
                    // 3 items and 3 selected cells show it and hide the select-all image, while 3
                    // items and 1 cell do the reverse.
                    btnImageSelectedtAll.Visibility = UnloggedMailResult.Items.Count == lstCells.Count ? Visibility.Visible : Visibility.Collapsed;
                    btnImageSelectAll.Visibility = UnloggedMailResult.Items.Count == lstCells.Count ? Visibility.Collapsed : Visibility.Visible;
                }
                else
                {
                    // With an empty list, only the select-all image is offered.
                    btnImageSelectedtAll.Visibility = Visibility.Collapsed;
                    btnImageSelectAll.Visibility = Visibility.Visible;
                }
            }));

            // Marking the event handled stops the mouse-down from bubbling further up to the row's
            // other handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Called when [BtnImageSelectAll click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnImageSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (UnloggedMailResult.Items.Count > 0)
            {
                // The shared id list is replaced with an empty one before any row is selected.
                Globals.ThisAddIn.TpControl.ListUnloggedMaildIds = new List<string>();

                int iRowCount = UnloggedMailResult.Items.Count;

                // The list was already reset at this point, and with any selection unit other than
                // FullRow the handler throws before selecting rows or changing the images.
                if (!UnloggedMailResult.SelectionUnit.Equals(Telerik.Windows.Controls.GridView.GridViewSelectionUnit.FullRow))
                {
                    throw new System.ArgumentException("The SelectionUnit of the DataGrid must be set to FullRow.");
                }

                UnloggedMailResult.SelectedItems.Add(UnloggedMailResult.Items);
                UnloggedMailResult.SelectedItems.Clear();

                btnImageSelectedtAll.Visibility = Visibility.Visible;
                btnImageSelectAll.Visibility = Visibility.Collapsed;

                // Foreach row select data grid rows
                for (int i = 0; i < iRowCount; i++)
                {
                    // Background show for selected subject                  
                    SelectDataGridRow(i);
                }

                // Two or more rows switch the panel to the multi-mail view; a single row goes
                // through the one-mail path, and zero rows cannot reach here because of the outer
                // Count check.
                if (iRowCount >= 2)
                {
                    IsMultipleSelected = true;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HideRecommmendationEvent?.Invoke(sender, e);
                        ShowMultipleLogEmailEvent?.Invoke(sender, e);
                    }));
                }
                else
                {
                    // With one row, ProcessFirstItemUnoggedMail acts only if the shared list holds
                    // exactly that one id by now.
                    IsMultipleSelected = false;
                    // Only one message avialable in the list of unlogged email
                    if (iRowCount == 1)
                    {
                        // Ievent bin call for select grid view first item
                        ProcessFirstItemUnoggedMail();
                    }
                }
            }
        }

        /// <summary>
        /// Called when [GrdMailDetail mouse move].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void GrdMailDetail_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The position is taken relative to the window root and compared with StartPoint,
            // which the code that begins the press is expected to set.
            System.Windows.Point point = e.GetPosition(null);
            System.Windows.Vector diff = StartPoint - point;

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // A drag starts only once the pointer moves farther than the system minimum on
                // either axis; e.g. with a 4-pixel minimum, a 5-pixel horizontal move starts it.
                if (System.Math.Abs(diff.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance || System.Math.Abs(diff.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                {
                    Grid grd = sender as Grid;

                    string dragText = ((TextBlock)grd.FindName("grdResultMailID")).Text;

                    // The payload carries the row's mail id under the custom format "dragEmailID",
                    // so a drop target must ask for that same format name.
                    System.Windows.DataObject dataObject = new System.Windows.DataObject("dragEmailID", dragText);

                    // DoDragDrop blocks until the drop finishes or is cancelled, and only the Move
                    // effect is offered.
                    System.Windows.DragDrop.DoDragDrop(grd, dataObject, System.Windows.DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Called when [GrdMailDetail mouse leave].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void GrdMailDetail_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StackPanel sp = (sender as Grid).FindName("MarkAsReadItemLevel") as StackPanel;
            // Hidden keeps the strip's layout space, so the row does not resize as the mouse
            // enters and leaves.
            sp.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called when [GrdMailDetail mouse enter].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void GrdMailDetail_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StackPanel sp = (sender as Grid).FindName("MarkAsReadItemLevel") as StackPanel;
            sp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Called when [MarkAsRead click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private async void MarkAsRead_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The property pattern below skips the whole handler both when the list is null and
            // when it is empty.
            List<string> listUnloggedMaildIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;

            if (listUnloggedMaildIds is { Count: > 0 })
            {
                List<string> unloggedmailItemId = new List<string>();

                // The ids are copied first because the same list object is cleared next; passing
                // the original would hand RemoveSelectedMail an empty list.
                foreach (string lstItem in listUnloggedMaildIds)
                {
                    unloggedmailItemId.Add(lstItem);
                }
                listUnloggedMaildIds.Clear();
                // The property is given back the cleared list, so no ids stay selected after the
                // mails are removed.
                Globals.ThisAddIn.TpControl.ListUnloggedMaildIds = listUnloggedMaildIds;
                Controller.NotificationController.RemoveSelectedMail(unloggedmailItemId);
                var refreshUnloggedMaill = Controller.NotificationController.GetUnloggedMailsXmlToList();

                // To Insure@633 GUI will be updated in UI thread. 
                Dispatcher?.Invoke(new Action(() =>
                {
                    Common.CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, true);
                    IList<Telerik.Windows.Controls.GridViewCellInfo> lstCells = UnloggedMailResult.SelectedCells;
                    if (UnloggedMailResult.Items.Count > 0)
                    {
                        btnImageSelectedtAll.Visibility = UnloggedMailResult.Items.Count == lstCells.Count ? Visibility.Visible : Visibility.Collapsed;
                        btnImageSelectAll.Visibility = UnloggedMailResult.Items.Count == lstCells.Count ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        btnImageSelectedtAll.Visibility = Visibility.Collapsed;
                        btnImageSelectAll.Visibility = Visibility.Visible;
                    }
                }));
            }
        }

        /// <summary>
        /// Drops the select-all state: it deselects everything and empties the shared id list, then
        /// selects only the first row and tries to show its details.
        /// </summary>
        private void BtnImageSelectedAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (UnloggedMailResult.Items.Count > 0)
            {
                UnloggedMailResult.SelectedItems.Clear();
                Globals.ThisAddIn.TpControl.ListUnloggedMaildIds.Clear();

                btnImageSelectedtAll.Visibility = Visibility.Collapsed;
                btnImageSelectAll.Visibility = Visibility.Visible;

                // The list cleared above is refilled in this file only by
                // UnloggedMailResult_SelectionChanged; if it still holds no single id,
                // ProcessFirstItemUnoggedMail below does nothing.
                SelectDataGridRow(0);

                ProcessFirstItemUnoggedMail();
            }
        }

        /// <summary>
        /// Called when [UnloggedMailResult PreviewMouse Wheel].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        private void UnloggedMailResult_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Select specific grid row, on selection privious grid rows un selected.
        /// </summary>
        /// <param name="rowIndex"></param>
        public void SelectDataGridRow(int rowIndex)
        {
            // rowIndex must lie from 0 to Items.Count - 1, or the indexer throws.
            object dataitem = this.UnloggedMailResult.Items[rowIndex];

            // The item is added without removing earlier selections, so a caller wanting a single
            // selected row clears SelectedItems first, as BtnImageSelectedAll_Click does.
            this.UnloggedMailResult.SelectedItems.Add(dataitem);
        }

        /// <summary>
        /// Select grid view first item.
        /// </summary>
        public void ProcessFirstItemUnoggedMail()
        {
                // Only exactly one selected id counts: null, empty and multi-id lists raise
                // nothing.
                List<string> unloggedmailItemId = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;
                if (unloggedmailItemId != null && unloggedmailItemId.Count == 1)
                {
                var emailLogEventArgs = new EventArguments.EmailLogEventArgs(Globals.ThisAddIn.TpControl.ListUnloggedMaildIds[0], true);
                var eventArgs = new EventArgs();
                // The details are shown in a separate Invoke that runs before the recommendation
                // and log-view events, so listeners get the mail details first.
                this.Dispatcher.Invoke(new Action(() => { ShowSelectedMailDetails(emailLogEventArgs); }));
                this.Dispatcher.Invoke(new Action(() => { ShowRecommendationEvent?.Invoke(this, eventArgs); ShowLogEmailEvent?.Invoke(this, eventArgs); }));
                
            }
        }

        /// <summary>
        /// Show Notification logged message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowLoggedMessage(object sender, EventArgs e)
        {
            // Forwards to the virtual raiser so that derived panels can change how the logged
            // message is announced.
            this.ShowLoggedNotificationMessage(e);
        }

        /// <summary>
        /// Show selected folder mail
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ShowSelectedMailDetails(EventArgs e)
        {
            NotificationEmailClickEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Show message when notification email logged
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ShowLoggedNotificationMessage(EventArgs e)
        {
            LoggedNotificationMessageEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Rebuilds the shared id list from the current selection, updates the images, and picks
        /// the multi-mail or single-mail events from the number of distinct ids.
        /// </summary>
        private void UnloggedMailResult_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            List<string> unloggedmailItemId = new List<string>();

            IList<Telerik.Windows.Controls.GridViewCellInfo> lstCells = UnloggedMailResult.SelectedCells;

            if (UnloggedMailResult.Items.Count > 0)
            {
                btnImageSelectedtAll.Visibility = UnloggedMailResult.Items.Count == lstCells.Count ? Visibility.Visible : Visibility.Collapsed;
                btnImageSelectAll.Visibility = UnloggedMailResult.Items.Count == lstCells.Count ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                btnImageSelectedtAll.Visibility = Visibility.Collapsed;
                btnImageSelectAll.Visibility = Visibility.Visible;
            }

            // Several selected cells can belong to one row, so ids are de-duplicated ignoring
            // case; e.g. cells from rows A, a and B yield [A, B].
            foreach (var cellInfo in lstCells)
            {
                // Retrieve the Data item that was bound to the row.
                var rowData = cellInfo.Item as UnloggedEmails;

                // Cells whose bound item is not an UnloggedEmails are skipped and add no id.
                if (rowData != null)
                {
                    // Get the item id.
                    string unloggedmailId = rowData.MailId;

                    if (!unloggedmailItemId.Contains(unloggedmailId, StringComparer.OrdinalIgnoreCase))
                    {
                        unloggedmailItemId.Add(unloggedmailId);
                    }
                }
            }

            // The shared list is replaced even when it is empty, so an empty selection clears it
            // without raising any event.
            Globals.ThisAddIn.TpControl.ListUnloggedMaildIds = unloggedmailItemId;
            if (unloggedmailItemId.Count > 0)
            {
                if (unloggedmailItemId.Count >= 2)
                {
                    IsMultipleSelected = true;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HideRecommmendationEvent?.Invoke(sender, e);
                        ShowMultipleLogEmailEvent?.Invoke(sender, e);
                        EmaiLogSuccessEvent?.Invoke(sender, e);
                    }));
                }
                else
                {
                    IsMultipleSelected = false;

                    // raising inside disptacher invoke method to fix date time issue
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ShowRecommendationEvent?.Invoke(sender, e);
                        ShowLogEmailEvent?.Invoke(sender, e);
                        // With exactly one id, Count - 1 is 0, so this is the single selected
                        // mail.
                        EventArguments.EmailLogEventArgs emailLogEventArgs = new EventArguments.EmailLogEventArgs(unloggedmailItemId[unloggedmailItemId.Count - 1], true);
                        ShowSelectedMailDetails(emailLogEventArgs);
                    }));
                }
            }
        }

        /// <summary>
        /// Once the grid has rows, selects row 0 and shows its details, acting through the panel
        /// held at ObjMainWindow.ucContainer rather than necessarily this instance.
        /// </summary>
        private void UnloggedMailResult_DataLoaded(object sender, EventArgs e)
        {
            var dataItemCollection = (sender as Telerik.Windows.Controls.RadGridView)?.Items;
            if (dataItemCollection != null && dataItemCollection.Count > 0)
            {
                Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.SelectDataGridRow(0);
                Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ProcessFirstItemUnoggedMail();
            }
        }

        #endregion
    }
}
