#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.Lormenex.Exceptions;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Query.Refiner;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using Exception = System.Exception;
using MessageBox = Telerik.Windows.Controls.RadWindow;

#endregion

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class OpenFolder : UserControl
    {
        private async Task<Cytefen.LocationData.Abstraction.Search.IPagedSearchResult> SearchDataAsync(Cytefen.LocationData.Abstraction.Schema.Information.IView view)
        {
            try
            {
                // A null view skips the search and the method returns null, the same as when the
                // search fails.
                if (view != null)
                {
                    var searchHandler =
                        await ((ISearchHandlerProvider)_formStateHandler.Current.ResultSource.DataSource)
                        .GetSearchHandler();

                    // Refiners are combined with Or. With no refiner selected the criteria stay
                    // null, so the search is not narrowed by refiners.
                    RefinerEntryCollectionCriteria refinerCriteria = null;
                    if (_formStateHandler.Current.RefinerSelection != null &&
                        _formStateHandler.Current.RefinerSelection.Items.Count > 0)
                    {
                        refinerCriteria = new RefinerEntryCollectionCriteria(_formStateHandler.Current.RefinerSelection,
                            RefinerOperator.Or);
                    }

                    IEnumerable<OrderByCriteria> orderBy = null;
                    if (_formStateHandler.Current.OrderByList != null &&
                        _formStateHandler.Current.OrderByList.FieldOrders.Count > 0)
                    {
                        // The sort is evaluated lazily and follows FieldOrders in their list
                        // order, field by field.
                        orderBy = _formStateHandler.Current.OrderByList.FieldOrders.Select(itm =>
                            new OrderByCriteria(itm.Field, itm.Order));
                    }

                    string filter = _formStateHandler.Current.SearchValue;
                    // A null search text ends the search with no result. An empty text becomes "*"
                    // below.
                    if (filter == null)
                    {
                        return null;
                    }

                    // The text is wrapped in wildcards so it matches anywhere in a field, e.g.
                    // "plan" becomes "*plan*". Text that already has them keeps them.
                    if (!filter.EndsWith("*"))
                    {
                        filter = filter + "*";
                    }

                    if (!filter.StartsWith("*"))
                    {
                        filter = "*" + filter;
                    }

                    var searchQuery = new LocationDataQuery(refinerCriteria, null, null, null)
                    {
                        Options = new QueryOptions()
                        {
                            View = view
                        },
                        FreeTextFilter = filter,
                        OrderBy = orderBy
                    };

                    var result = await searchHandler.Search(searchQuery,
                        _formStateHandler.Current.ContainerLocation as IScope);

                    return result;
                }
            }
            catch (Exception ex)
            {
                OpenFolder.Logger.LogError(ex, "Something went wrong in {file}", OpenFolder.Logger.GetCallingMemberDetailsWithFilePath(nameof(SearchDataAsync)));
                // The error is shown through the dispatcher, because this point may run after an
                // await off the UI thread.
                Dispatcher.Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage("Something went wrong", Cytefen.Connect.Resources.Resources.CytefenResource.Error,
                        Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                });
            }


            return null;
        }
        
#if false // repeat of CurrentFolderUrl: the one built is the public one in OpenFolder.xaml.cs (CytefenAdxOlForm sets it from outside)
        private string CurrentFolderUrl { get; set; } = string.Empty;
#endif
        private async void TeamsFolder_OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                Microsoft.Office.Interop.Outlook.Selection selection =
                    Globals.ThisAddIn.Application.ActiveExplorer().Selection;

                var curTask = (sender as Cytefen.Connect.WpfControls.NavigateControls.FolderNameAndPath).DataContext as Team;
                string parentWebUrl = curTask.WebUrl;
                string parentFolderUrl = parentWebUrl + curTask.LibraryUrl;

                if (curTask.LibraryUrl.Contains(curTask.WebUrl))
                {
                    parentFolderUrl = curTask.LibraryUrl;
                }
                else
                {
                    parentFolderUrl = curTask.WebUrl + curTask.LibraryUrl;
                }
                
                // With more than one mail selected, and no mail dragged from the unfiled list, the
                // upload goes through the multi-file path and returns early. The loader and the
                // attachment setting below are not used on that path.
                if (selection.Count > 1 && !e.Data.GetDataPresent("dragEmailID"))
                {
                    this.CurrentFolderUrl = parentFolderUrl;
                    ParentFolderUrl = parentFolderUrl;
                    ParentWebUrl = parentWebUrl;
                    NavigateQuickAccessUploadSelectedMailsToParentFolder();
                    await UploadMultipleFilesAsync();
                    return;
                }


                Globals.ThisAddIn.TpControl.ShowLoader();

                this.CurrentFolderUrl = parentFolderUrl;
                ParentFolderUrl = parentFolderUrl;
                ParentWebUrl = parentWebUrl;

                MailItem mailItem = null;

                var setting = CytefenConnectSettings.Instance.SettingUploadAttachments;

                // A drop that came from an attachment always uploads attachments, whatever the
                // user setting says.
                if (AttachmentDrop)
                {
                    setting = true;
                }

                var listUploadStatuses = new List<IUploadStatus>();
                if (e.Data.GetDataPresent("dragEmailID"))
                {
                    var data = Convert.ToString(e.Data.GetData("dragEmailID"));

                    // The dropped mail id is added to the shared unlogged list before the upload,
                    // so the loop below uploads every mail on that list, not only the dropped one.
                    // No duplicate is added when the id is already there.
                    var listUnloggedMailids = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;
                    if (!listUnloggedMailids.Contains(data))
                    {
                        listUnloggedMailids.Add(data);
                    }

                    if (listUnloggedMailids != null && listUnloggedMailids.Count > 0)
                    {
                        var app = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                        var sentMailFolder =
                            app.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);


                        List<IUploadStatus> responses = new List<IUploadStatus>();
                        foreach (var mailId in listUnloggedMailids)
                        {
                            var item =
                                Globals.ThisAddIn.Application.GetNamespace("MAPI").GetItemFromID(mailId) as MailItem;
                            if (item == null) continue;
                            // Each mail is uploaded as "<Subject>.eml". The mails are uploaded one
                            // after another, and their statuses are collected so the path-too-long
                            // check afterwards covers all of them.
                            responses = await EmailController.UploadMailAndAttachmentAsync(item, parentWebUrl,
                                parentFolderUrl, item.Subject + ".eml", setting);
                            listUploadStatuses.AddRange(responses);
                            // A failure while processing one mail's results is only logged, so the
                            // remaining unlogged mails are still uploaded.
                            try
                            {
                                var viewModel = new EmailLogEventArgs(mailId, true);
                                ProcessUploadResults(responses, viewModel);
                            }
                            catch (Exception ex)
                            {
                                OpenFolder.Logger.LogError(ex, "Failed to upload results or get status of upload result.Went wrong in {file}", OpenFolder.Logger.GetCallingMemberDetailsWithFilePath(nameof(TeamsFolder_OnDrop)));
                            }
                            
                        }
                        
                        // The unlogged list is read again after the uploads so the notification
                        // grid shows what is still not filed.
                        var refreshUnloggedMaill = NotificationController.GetUnloggedMailsXmlToList();

                        Dispatcher?.Invoke(() => { UNLOGGEDMAILS.ItemsSource = refreshUnloggedMaill; });

                        SelectNotificationBottomBarEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    foreach (var o in selection)
                    {
                        // Selected items that are not mail items, such as meetings, are skipped
                        // and never uploaded.
                        if (!(o is MailItem)) continue;
                        mailItem = (MailItem) o;

                        var responses = await EmailController.UploadMailAndAttachmentAsync(mailItem, parentWebUrl,
                            parentFolderUrl,
                            mailItem.Subject + ".eml", setting);
                        listUploadStatuses.AddRange(responses);

                        var text = new EmailLogEventArgs(mailItem.EntryID, false);
                        ProcessUploadResults(responses, text);
                    }
                }

                EmailController.ShowPathUrlTooLongMessageIfAny(listUploadStatuses);
            }

            catch (Exception ex)
            {
                OpenFolder.Logger.LogError(ex, "Something went wrong in {file}", OpenFolder.Logger.GetCallingMemberDetailsWithFilePath(nameof(TeamsFolder_OnDrop)));
            }
            finally
            {
                // The loader is hidden even on failure. Exceptions are only logged here, because
                // an async void handler has no caller to report them to.
                Globals.ThisAddIn.TpControl.HideLoader();
            }
        }

   
        private async void TelerikSearchGrid_DragDropCompleted(object sender, Telerik.Windows.DragDrop.DragDropCompletedEventArgs args)
        {
            FrameworkElement source = (FrameworkElement)sender;

            try
            {
                var gridRowControlSource = (GridViewDataControl)sender;
                if (this.DownloadTaskDragDrop != null)
                {
                    // Every non-null download task is awaited together, so one slow file holds
                    // back all of them. Each result pairs an exception (Item1) with a path
                    // (Item2), and either one may be null.
                    var results = await Task.WhenAll(
                        this.DownloadTaskDragDrop.Where(t => t != null)
                            .Select(OpenFolder.ProcessDownloadFileCompletionTask)
                    );
                    IEnumerable<string> paths = results.Select(r => r.Item2).Where(r => r != null);
                    IEnumerable<CytefenConnectFileDownloadException> exceptions = results.Select(e => e.Item1)
                        .Where(e => e != null).OfType<CytefenConnectFileDownloadException>();
                    // Each downloaded path starts its own modal DoDragDrop, so three files mean
                    // three drag operations in turn, not one drop list holding three files.
                    foreach (var path in paths)
                    {
                        DataObject data = new DataObject();
                        data.SetFileDropList(new StringCollection { path });
#pragma warning disable ULEX000008 // Check disposal of disposable local variables — Don't dispose of ourselves during a drag drop

                        DragDrop.DoDragDrop(gridRowControlSource, data, DragDropEffects.Copy);
#pragma warning restore ULEX000008 // Check disposal of disposable local variables

                    }
                    // Failed downloads are reported in one alert after the drags finish, so files
                    // that did succeed still get dragged out.
                    string errorMessages = GetErrorMessagesIfAny(exceptions);
                    if (!string.IsNullOrEmpty(errorMessages))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            MessageBox.Alert(errorMessages, new DialogParameters()
                            {
                                Header = Cytefen.Connect.Resources.Resources.CytefenResource.Error,
                                IconUri = "InfoIcon.png"
                            });
                        });
                    }
                }

              

            }
            catch (Exception ex)
            {
                OpenFolder.Logger.LogError(ex, "Something went wrong during drop {file}", OpenFolder.Logger.GetCallingMemberDetailsWithFilePath(nameof(TelerikSearchGrid_DragDropCompleted)));
                Dispatcher.Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.GenericErrorMessage, Cytefen.Connect.Resources.Resources.CytefenResource.Error,
                        Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                });
                // The return does not skip cleanup: the finally block still clears the download
                // tasks, resets the cursor and marks the event handled.
                return;
            }
            finally
            {
                this.DownloadTaskDragDrop = null;
                args.Data = null;
                source.Cursor = Cursors.Arrow;
                args.Handled = true;
            }
        }
    }
}
