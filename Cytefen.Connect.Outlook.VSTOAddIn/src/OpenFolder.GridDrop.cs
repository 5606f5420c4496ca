/*
 * Handles a drop onto the search grid. It reads the Outlook drag data to decide whether the drop
 * carries attachments, then picks a SharePoint upload target from the grid row under the pointer
 * or, failing that, from the form's current container location. It fills the shared state
 * (SelectedAttachmentFiles, AttachmentDrop, CurrentFolderUrl, CurrentWebUrl and
 * _locationInformation) before awaiting RefreshMultipleFileUploadView and then
 * UploadMultipleFilesAsync, in that order. Targets of type list item, list, app list, metadata
 * content type or content types tree are refused with an upload error message.
 */
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        /// <summary>
        /// The outer bare catch swallows every exception, so a failed cast, lookup or upload ends
        /// the drop with no message and nothing escapes this async void handler.
        /// </summary>
        private async void OnDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                #region Attachment File
                // Stays null when the data object has no Text format or when reading it throws,
                // and either case marks the drop as an attachment drop below.
                object filePath = null;
                try
                {
                    OutlookDataObject dataObject = new OutlookDataObject(e.Data);
                    SelectedAttachmentFiles = (string[])dataObject.GetData("FileGroupDescriptor");
                    filePath = dataObject.GetData("Text");
                }
                catch (Exception)
                {
                }

                // A Text format in the dropped data sets AttachmentDrop to false. A missing format
                // or a failed read sets it to true.
                if (filePath != null)
                {
                    AttachmentDrop = false;
                }
                else
                {
                    AttachmentDrop = true;
                }

                #endregion

                // An index of -1 means the pointer is not over a grid row, so the drop targets the
                // form's current container instead.
                var indexi = GetCurrentRowIndexTelerik(sender, e.GetPosition);
                if (indexi == -1)
                {
                    // If no row selected then it will drop the files into the parent folder if it can
                    e.Handled = true;

                    // With no current container there is no fallback target, so the user only gets
                    // the upload error.
                    if (_formStateHandler.Current.ContainerLocation != null)
                    {
                        // The cast assumes SharePoint location data. Any other type throws, the
                        // outer catch takes it, and the drop is silently ignored.
                        var containerLocationInformation = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                        // The URLs are assigned before the type check, so they stay changed even
                        // when the upload is refused.
                        CurrentFolderUrl = containerLocationInformation.FolderUrl;
                        CurrentWebUrl = containerLocationInformation.WebUrl;

                        if (containerLocationInformation.LocationType == SharePointLocationType.ListItem
                            || containerLocationInformation.LocationType == SharePointLocationType.List
                            || containerLocationInformation.LocationType == SharePointLocationType.AppList
                            || containerLocationInformation.LocationType == SharePointLocationType.MetadataContentType
                            || containerLocationInformation.LocationType == SharePointLocationType.ContentTypesTree)
                        {
                            MessageBoxEx.Show(Globals.ThisAddIn.TpControl, "File can be uploaded only to a library or folder", "Upload error");
                            return;
                        }

                        // Because of ConfigureAwait(false), the code after each await may resume
                        // off the UI thread. The upload starts only after the refresh has
                        // finished.
                        await RefreshMultipleFileUploadView(null).ConfigureAwait(false);
                        await UploadMultipleFilesAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        MessageBoxEx.Show(Globals.ThisAddIn.TpControl, "File can be uploaded only to a library or folder", "Upload error");
                    }

                }
                else
                {
                    e.Handled = true;
                    // The row index is used directly as an index into the grid's Items.
                    var item = TelerikSearchGrid.Items[indexi];
                    // If selected row exists
                    if (item != null)
                    {
                        // Getting the location information from the dictionary value
                        var dictionaryValue = ((DataGridRowRecord)item).DictionaryValue;

                        // The field value is tested as a handler item, then a container location,
                        // then a search container, then a search item. The first match supplies
                        // the location, so this order decides which one wins when an object
                        // implements several.
                        IHandlerItem handlerItem = dictionaryValue.FieldValueItem as IHandlerItem;
                        if (handlerItem != null)
                        {
                            // _locationInformation is a field that is never cleared here. If no
                            // type matches, the value left by an earlier drop is used again.
                            _locationInformation = handlerItem.LocationInformation;
                        }
                        else
                        {
                            IContainerLocation containerLocation = dictionaryValue.FieldValueItem as IContainerLocation;
                            if (containerLocation != null)
                            {
                                _locationInformation = containerLocation.LocationInformation;
                            }
                            else
                            {
                                ISearchContainer searchContainer = dictionaryValue.FieldValueItem as ISearchContainer;
                                if (searchContainer != null)
                                {
                                    _locationInformation = searchContainer.LocationInformation;
                                }
                                else
                                {
                                    ISearchItem searchItem = dictionaryValue.FieldValueItem as ISearchItem;

                                    if (searchItem != null)
                                    {
                                        _locationInformation = searchItem.LocationInformation;
                                    }
                                }
                            }
                        }

                        // If the location information exists
                        if (_locationInformation != null)
                        {
                            // Like the container cast above, this throws if the location is not
                            // SharePoint data, and the outer catch ends the drop silently.
                            var sharePointInfo = (SharePointLocationInformation)_locationInformation;

                            CurrentFolderUrl = sharePointInfo.FolderUrl;
                            CurrentWebUrl = sharePointInfo.WebUrl;

                            // Only files and folders are used as targets directly. Anything else
                            // falls back to the current container, which must then pass the same
                            // type check as the no-row path.
                            if (sharePointInfo.LocationType != SharePointLocationType.File && sharePointInfo.LocationType != SharePointLocationType.Folder)
                            {
                                if (_formStateHandler.Current.ContainerLocation != null)
                                {
                                    // The row's URLs, set just above, are overwritten with the
                                    // container's URLs.
                                    sharePointInfo = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                                    CurrentFolderUrl = sharePointInfo.FolderUrl;
                                    CurrentWebUrl = sharePointInfo.WebUrl;

                                    if (sharePointInfo.LocationType == SharePointLocationType.ListItem
                                    || sharePointInfo.LocationType == SharePointLocationType.List
                                    || sharePointInfo.LocationType == SharePointLocationType.AppList
                                    || sharePointInfo.LocationType == SharePointLocationType.MetadataContentType
                                    || sharePointInfo.LocationType == SharePointLocationType.ContentTypesTree)
                                    {
                                        MessageBoxEx.Show(Globals.ThisAddIn.TpControl, "File can be uploaded only to a library or folder", "Upload error");
                                        return;
                                    }

                                }
                                else
                                {
                                    MessageBoxEx.Show(Globals.ThisAddIn.TpControl, "File can be uploaded only to a library or folder", "Upload error");
                                    return;
                                }
                            }

                            // This runs for file, folder and accepted fallback targets alike, so
                            // dropping onto a file row uploads to that file's folder URL.
                            await RefreshMultipleFileUploadView(null).ConfigureAwait(false);
                            await UploadMultipleFilesAsync().ConfigureAwait(false);
                        }
                        else
                        {
                            // No file exists where the file was dropped and no fall back location was saved
                            Dispatcher?.Invoke(() => { MessageBoxEx.Show(Globals.ThisAddIn.TpControl, Connect.Resources.Resources.CytefenResource.SelectFolder); });
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
