#region Using Directives

using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Search;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Cytefen.LocationData.Abstraction;

#endregion //Using Directives

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class OpenFolder
    {
        private int GetCurrentRowIndexTelerik(object sender, GetPosition pos)
        {

            int currentRow = -1;

            // Returns the index of the first row under the mouse, or -1 if no row is under it.
            for (int i = 0; i < (TelerikSearchGrid.Items.Count); i++)
            {
                GridViewRow rowContainer = GetRowItemTelerik(i);
                if (GetMouseTargetRowTelerik(rowContainer, pos))
                {
                    currentRow = i;
                    break;
                }
            }

            return currentRow;
        }

        private async void BtnSingleOpen_Click(object sender, RoutedEventArgs e)
        {
            Cytefen.Connect.ViewModel.DictionaryValue dictionaryValue = (TelerikSearchGrid.SelectedItem as DataGridRowRecord).DictionaryValue;

            this.OpenFileDefault(dictionaryValue.FieldValueItem);
        }

        private void BtnSingleDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadActionEvent?.Invoke(sender, e);
        }

        private void BtnSingleCopy_Click(object sender, RoutedEventArgs e)
        {
            CopyActionEvent?.Invoke(this, e);
        }

        // Delete Single File
        private void btnSingleDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSingleFile(sender, e);
        }
        private async void DeleteSingleFile(object sender, RoutedEventArgs e)
        {
            Telerik.Windows.RadRoutedEventArgs telerikRoutedEventArgs = e as Telerik.Windows.RadRoutedEventArgs;
            string fileWebUrl = String.Empty;
            string fileName = string.Empty;
            string currentFolderUrl = string.Empty;
            string currentFolderUrLfull = string.Empty;
            string fileNameExt = string.Empty;
            string url = string.Empty;
            Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.TelerikMenuItem dataContext = null;
            if (sender is RadContextMenu && telerikRoutedEventArgs != null)
            {
                // From a context menu, the item comes from the clicked menu item's DataContext.
                // Otherwise it comes from the first selected path, stored as
                // "fileUrl<split>webUrl".
                dataContext = ((FrameworkElement)telerikRoutedEventArgs.OriginalSource as RadMenuItem).DataContext as Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.TelerikMenuItem;
                url = dataContext.ItemUrl; // File Url
                fileWebUrl = dataContext.WebUrl; // Web Url

                fileName = Cytefen.Connect.Outlook.VSTOAddIn.Tools.GetTheFileName(url); // eg. Marketing.jpeg
                fileNameExt = GetTheExtension(fileName); // eg. jpeg
                currentFolderUrl = url.Substring(0, url.LastIndexOf("/"));
                var uri = new Uri(currentFolderUrl);
                currentFolderUrl = currentFolderUrl.Replace(uri.GetLeftPart(System.UriPartial.Authority), "");
                currentFolderUrLfull = uri.ToString();
            }
            else if (FileLocationPathList != null && FileLocationPathList.Count > 0)
            {
                var fileMetaData = FileLocationPathList[0].Split(_splitChar);
                url = fileMetaData[0];
                var serverBasePath = new Uri(fileMetaData[1]).GetLeftPart(System.UriPartial.Authority);
                fileWebUrl = fileMetaData[1];// fileMetaData[1] will be fileWebUrl
                fileName = Cytefen.Connect.Outlook.VSTOAddIn.Tools.GetTheFileName(url);// fileMetaData[0] will be file Url
                fileNameExt = GetTheExtension(fileName); //fileName will be Fromn sharepoint
                string folderPath1 = url.Substring(0, url.LastIndexOf("/")); // [0]url --Getting the Folder Path
                var folderFullPath = new Uri(serverBasePath + folderPath1);//[1]webUrl Getting the base Server Path
                currentFolderUrl = folderPath1; // folderUrl
                currentFolderUrLfull = folderFullPath.ToString(); // full folder path
            }

            ModalDialog dialog = null;
#if OLDER_VERSION // left out of the build: an older delete: SharePointDeletableItem, FileOperations.DeleteFile and a "ContentLibrary" location kind exist nowhere, and DeleteMultipleFiles wants "path|webUrl" entries; the built delete of one file is OpenFolder.ReloadAndDialogs DeleteFile (below)
            var dialogModel = ModalPopUpHelper.ShowDeleteModal(Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle, fileName, 1, async (parameter) =>
            {
                dialog?.Close();
                this.Dispatcher.Invoke(() =>
                {
                    Globals.ThisAddIn.TpControl.ShowLoader();
                });

                // We need to perform this as the column values that are fed into the table datasource of a document type vary based on where it was created from and the different versions of the app above it has been through.
                // Perform a check to see if it meets any of the possible configurations
                if (string.Equals(dataContext?.LocationType, "ContentLibrary", StringComparison.InvariantCultureIgnoreCase))
                {
                    var deletable = new SharePointDeletableItem
                    {
                        FileName = fileName,
                        FileExtension = fileNameExt,
                        FileDirRef = currentFolderUrl, // FolderUrl
                        FileWebUrl = fileWebUrl, // WebUrl
                        FullFolderPath = currentFolderUrLfull // FolderUrlFull
                    };



                    if (await FileOperations.DeleteFile(deletable).ConfigureAwait(false))
                    {
                        LogHistoryCacheClear(e);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(Connect.Resources.Resources.CytefenResource.DeleteFileErrorMessage, Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });
                    }

                }
                else
                {
                    if (await Cytefen.Connect.Controllers.Utility.FileOperations.DeleteMultipleFiles(new List<string> { $"{url}{_splitChar}{fileWebUrl}" }))
                    {
                        LogHistoryCacheClear(e);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(Resources.Resources.CytefenResource.DeleteFileErrorMessage, Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });
                    }
                }


                this.Dispatcher.Invoke(() =>
                {
                    Globals.ThisAddIn.TpControl.HideLoader();
                });

                // The reload is started without being awaited, so this callback finishes before
                // the list is refreshed.
                ReloadOpenFolderItems().ConfigureAwait(false);
            });
            dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
#endif
            // The path list holds the server-relative file URL; the context menu the absolute one.
            var fileAbsoluteUrl = url.StartsWith("/") ? new Uri(fileWebUrl).GetLeftPart(UriPartial.Authority) + url : url;
            dialog = ModalPopUpHelper.ShowDeleteModal(Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle, fileName, 1, _ => DeleteFile(dialog, fileAbsoluteUrl, e));
            dialog.ShowDialog();
        }

        private async void DeleteSingleFolder(object sender, RoutedEventArgs e)
        {
#if OLDER_VERSION // left out of the build: an older folder delete through its own REST recycle-bin calls (ShowDeleteNodeModal, FolderActionType, SlimeMoldEnum, RestApiHelper, LoggerHelper, Severity, SelectedFolderNodeItem exist nowhere) and nothing calls DeleteSingleFolder; the built folder delete is OpenFolder.ReloadAndDialogs DeleteFolder (FolderOperations.DeleteFolderAsync)
            try
            {
                Telerik.Windows.RadRoutedEventArgs telerikRoutedEventArgs = e as Telerik.Windows.RadRoutedEventArgs;
                string url = string.Empty;
                string fileWebUrl = String.Empty;
                var isFolderToDictActive = false;
                var isSitePermission = true;
                if (sender is RadContextMenu && telerikRoutedEventArgs != null)
                {
                    var dataContext = ((FrameworkElement)((Telerik.Windows.RadRoutedEventArgs)telerikRoutedEventArgs).OriginalSource as RadMenuItem).DataContext as Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.TelerikMenuItem;
                    url = dataContext.ItemUrl; // File Url
                    fileWebUrl = dataContext.WebUrl; // Web Url
                    isFolderToDictActive = RestApiHelper.IsFolderToDictActive(dataContext.ItemUrl);
                    isSitePermission = await RestApiHelper.IsSitePermissionAssign(dataContext.ItemUrl);
                }
                else if (FileLocationPathList != null && FileLocationPathList.Count > 0)
                {
                    // A fixed '|' is used to split here, and the first part is a folder URL, not a
                    // file URL.
                    var fileMetaData = FileLocationPathList[0].Split('|');
                    //folderUrl | webUrl
                    url = fileMetaData[0];// Subproject/siteassets/02 customers
                    fileWebUrl = fileMetaData[1];
                    isSitePermission = await RestApiHelper.IsSitePermissionAssign(fileWebUrl);

                }

                ModalDialog dialog = null;
                // The permission and folder-to-dict flags feed the dialog. The folder-to-dict
                // check only runs when the request comes from a context menu.
                var dialogModel = ModalPopUpHelper.ShowDeleteNodeModal(Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle, new DirectoryInfo(url).Name,
                    "", isSitePermission, isFolderToDictActive ? SlimeMoldEnum.Folder : SlimeMoldEnum.Other, false, async (parameter) =>
                  {
                      if (dialog != null)
                      {
                          dialog.Close();
                      }
                      List<SelectedFolderNodeItem> selectedFolderNodeList = parameter as List<SelectedFolderNodeItem>;
                      if (selectedFolderNodeList != null && selectedFolderNodeList.Count > 0)
                      {
                          this.Dispatcher.Invoke(() =>
                          {
                              Globals.ThisAddIn.TpControl.ShowLoader();
                          });
                          string successUrl = string.Empty;
                          string errorMesssage = string.Empty;

                          foreach (var item in selectedFolderNodeList)
                          {
                              string forUncoditionalDelete = string.Empty;
                              // Recursive deletion is requested by adding "/forcedelete" to the
                              // delete call.
                              if (item.DeleteChildrenRecursively)
                              {
                                  forUncoditionalDelete = "/forcedelete";


                              }
                              // The parent folder and the leaf name come from the same url for
                              // every selected node. Only the site URL changes per node.
                              string fileDirRef = url.Substring(0, url.LastIndexOf("/"));
                              string fileDirRefItemName = new DirectoryInfo(url).Name;

                              using (ILocationDataRestRepository restRepo = new Cytefen.LocationData.Rest.LocationDataRestRepository())
                              {
                                  // Get Folder Digest
                                  var client = new HttpClient();
                                  client.BaseAddress = new System.Uri(item.SiteUrl);
                                  client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                  string formDigestValue = await restRepo.GetFormDigestValue(client, item.SiteUrl);
                                  HttpResponseMessage _recycleBinResponse = await restRepo.DeleteFolder(client, fileDirRef, fileDirRefItemName, formDigestValue, forUncoditionalDelete);
                                  MoveToRecyleBinResponseData _folderAndFileToStorageResponseData = null;
                                  if (_recycleBinResponse.IsSuccessStatusCode && _recycleBinResponse.StatusCode == System.Net.HttpStatusCode.OK)
                                  {
                                      string _strBin = await _recycleBinResponse.Content.ReadAsStringAsync();
                                      _folderAndFileToStorageResponseData = (MoveToRecyleBinResponseData)Newtonsoft.Json.JsonConvert.DeserializeObject(_strBin, typeof(MoveToRecyleBinResponseData));
                                      // A success response that reports zero recycle-bin items is
                                      // treated as a failure.
                                      if (_folderAndFileToStorageResponseData.RecycleBinItemCount == 0)
                                      {
                                          //error message for something went wrong
                                          errorMesssage = Cytefen.Connect.Resources.Resources.CytefenResource.NodeSiteDeleteFileErrorMessage;
                                      }
                                      else
                                      {
                                          var recycleBinId = _folderAndFileToStorageResponseData.FolderAndFileItemsToStorage[0].RecycleBinId;
                                          if (recycleBinId != null && recycleBinId != Guid.Empty)
                                          {
                                              successUrl = url;
                                              LogItemRemovedHistory(fileWebUrl, Path.GetFileName(successUrl), RestEnum.RecycleBinItemType.Folder);
                                              // Takes the path after the last ":" and drops its
                                              // first character. This is applied to successUrl,
                                              // which holds the deleted folder url at this point.
                                              string folderPathAfterUrl = successUrl.Substring(successUrl.LastIndexOf(":") + 1).Substring(1);

                                              var singleRecycleBinInfoResponse = await restRepo.GetSingleRecycleBinItem(item.SiteUrl, folderPathAfterUrl, recycleBinId);
                                              if (singleRecycleBinInfoResponse.IsSuccessStatusCode)
                                              {
                                                  int retryCount = 0;
                                                  bool breakLoop = false;
                                                  // Purges the item from the recycle bin and polls
                                                  // until the bin reports empty. There is a 500 ms
                                                  // pause between tries, and the loop gives up with an
                                                  // error message after seven failed checks.
                                                  while (true)
                                                  {
                                                      if (breakLoop)
                                                          break;
                                                      // Get Folder Digest
                                                      var clientPerm = new HttpClient();
                                                      clientPerm.BaseAddress = new System.Uri(item.SiteUrl);
                                                      clientPerm.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                                      string formDigestValuePerm = await restRepo.GetFormDigestValue(client, item.SiteUrl);
                                                      HttpResponseMessage deleteFromRecycleBinResponse = await restRepo.DeleteFileFromRecycleBin(item.SiteUrl, folderPathAfterUrl, recycleBinId, formDigestValue);
                                                      bool isEmpty = await restRepo.IsRecycleBinEmpty(item.SiteUrl);
                                                      if (isEmpty)
                                                      {
                                                          LogItemDeletedHistory(fileWebUrl, Path.GetFileName(successUrl));
                                                          breakLoop = true;
                                                          break;
                                                      }
                                                      Thread.Sleep(500);
                                                      if (retryCount++ > 5)
                                                      {
                                                          errorMesssage = Cytefen.Connect.Resources.Resources.CytefenResource.DeleteFileErrorMessage;
                                                          break;
                                                      }
                                                  }

                                              }
                                          }
                                      }
                                  }
                                  else
                                  {
                                      errorMesssage = _recycleBinResponse.ReasonPhrase;
                                  }
                              }
                          }

                          // A message or an error is shown only when the matching string is
                          // non-empty after trimming.
                          if (!string.IsNullOrEmpty(successUrl.Trim()))
                          {
                              ModalPopUpHelper.ShowMessage("The deleted folder is " + successUrl, Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);

                              LogHistoryCacheClear(e);
                          }
                          if (!string.IsNullOrEmpty(errorMesssage.Trim()))
                          {
                              this.Dispatcher.Invoke(() =>
                              {
                                  Globals.ThisAddIn.TpControl.HideLoader();
                                  ModalPopUpHelper.ShowMessage(errorMesssage, Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                              });
                          }
                          this.Dispatcher.Invoke(() =>
                          {
                              Globals.ThisAddIn.TpControl.HideLoader();
                          });
                          ReloadOpenFolderItems(true).ConfigureAwait(false);
                      }


                  }, url.Split('/').Last().ToString(), FolderActionType.Delete);
                dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                dialog.ShowDialog();



            }
            catch (Exception ex)
            {
                LoggerHelper.Log(LoggerHelper.Area.Controller, "DeleteSingleFolder", Severity.Error, ex.Message, ex);
            }
#endif
        }
        private void btnSingleRename_Click(object sender, RoutedEventArgs e)
        {
            RenameSingleFile(sender, e);
        }
        private void RenameSingleFile(object sender, RoutedEventArgs e)
        {
            string fileWebUrl = String.Empty;
            string fileName = string.Empty;
            string fileNameExt = string.Empty;
            string currentFolderUrl = string.Empty;
            string currentFolderUrLfull = string.Empty;
            if (sender is RadContextMenu)
            {
                Telerik.Windows.RadRoutedEventArgs telerikRoutedEventArgs = e as Telerik.Windows.RadRoutedEventArgs;
                if (telerikRoutedEventArgs != null)
                {
                    var dataContext = ((FrameworkElement)telerikRoutedEventArgs.OriginalSource as RadMenuItem).DataContext as Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.TelerikMenuItem;
                    var url = dataContext.ItemUrl;
                    fileWebUrl = dataContext.WebUrl;
                    fileName = Cytefen.Connect.Outlook.VSTOAddIn.Tools.GetTheFileName(url); //Marketing.jpeg
                    fileNameExt = GetTheExtension(fileName);
                    currentFolderUrl = url.Substring(0, url.LastIndexOf("/"));
                    var uri = new Uri(currentFolderUrl);
                    currentFolderUrl = currentFolderUrl.Replace(uri.GetLeftPart(System.UriPartial.Authority), ""); // remove http https:
                    currentFolderUrLfull = uri.ToString(); // full folder path
                }
            }
            else if (FileLocationPathList != null && FileLocationPathList.Count > 0)
            {
                var fileMetaData = FileLocationPathList[0].Split(_splitChar);
                var url = fileMetaData[0]; //[0]url
                var serverBasePath = new Uri(fileMetaData[1]).GetLeftPart(System.UriPartial.Authority);//[1]webUrl Getting the base Server Path
                fileWebUrl = fileMetaData[1];// fileMetaData[1] will be fileWebUrl
                fileName = Cytefen.Connect.Outlook.VSTOAddIn.Tools.GetTheFileName(url);// fileMetaData[0] will be file Url
                fileNameExt = GetTheExtension(fileName); //fileName will be Fromn sharepoint
                string folderPath1 = url.Substring(0, url.LastIndexOf("/")); // [0]url --Getting the Folder Path
                var folderFullPath = new Uri(serverBasePath + folderPath1);//[1]webUrl Getting the base Server Path
                currentFolderUrl = folderPath1; // folderUrl
                currentFolderUrLfull = folderFullPath.ToString(); // full folder path
            }
            Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog dialog = null;
            IDialogModel dialogModel = ModalPopUpHelper.CreateDialogModelForRename(fileName, async (parameter) =>
            {
                Cytefen.Connect.WpfControls.ModalPopUpUserControl.RenameFile result = (((DialogModel)parameter).UserControl) as Cytefen.Connect.WpfControls.ModalPopUpUserControl.RenameFile;
                // The new name is built from the entered name plus the extension. A name that
                // differs only in letter case counts as unchanged and nothing is renamed.
                var newFileName = $"{result.NewName}{result.FileExtension}";
                if (dialog is not null)
                {
                    dialog.Close();
                }
                if (!string.Equals(newFileName, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    SharePointLocationType locationType;
                    (bool Success, string ErroMessage) isItFolder;
                    Dispatcher.Invoke(() =>
                    {
                        Globals.ThisAddIn.TpControl.ShowLoader();
                    });
                    // An empty extension means the item is renamed as a folder; any extension
                    // means it is renamed as a file.
                    if (!string.IsNullOrEmpty(result.FileExtension))
                    {
                        locationType = SharePointLocationType.File;
                        isItFolder = await FileOperations.RenameFile(fileWebUrl, currentFolderUrLfull, currentFolderUrl, fileName, newFileName).ConfigureAwait(false);
                    }
                    else
                    {
                        locationType = SharePointLocationType.Folder;
                        isItFolder = await FolderOperations.RenameFolder(fileWebUrl, currentFolderUrLfull, currentFolderUrl, fileName, newFileName).ConfigureAwait(false);
                    }
                    if (isItFolder.Success)
                    {
                        LogHistoryCacheClear(e);

                        // Hiding the loader and reloading happen on the UI thread. The reload uses
                        // the location type so the tree is restored around the renamed item's
                        // container.
                        await this.Dispatcher.InvokeAsync(
                           async () =>
                           {
                               Globals.ThisAddIn.TpControl.HideLoader();
                               await ReloadOpenFolderItems(locationType);
                           }
                           );
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            Globals.ThisAddIn.TpControl.HideLoader();
                            Cytefen.Connect.Controllers.Utility.ModalPopUpHelper.ShowMessage(isItFolder.ErroMessage, Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });
                    }
                }
            }, (cancelled) =>
            {
                if (dialog is not null)
                {
                    dialog.Close();
                }
            });

            dialog = Cytefen.Connect.Controllers.Utility.ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
        }
        /// <summary>
        ///  It is using for reload / fresh Place my file
        /// </summary>
        /// <param name="fromNewFolder"></param>
        /// <returns></returns>
#if false // repeat of ReloadOpenFolderItems(bool): the one built is OpenFolder.ReloadAndDialogs.cs (its body works with the current form state; same default, so the callers without argument fit)
        public async Task ReloadOpenFolderItems(bool fromNewFolder = false)
        {
            await this.Dispatcher.InvokeAsync(async () =>
            {
                // Reloading happens only while the panel is in open-folder mode or loaded.
                // Otherwise the call does nothing.
                if (ApplicationContext.Instance.IsItInOpenFolderMode || this.IsLoaded)
                {
                    await Task.Run(async () =>
                    {
                        // The sync context is cleared before the per-item tasks start and again
                        // after they all finish. This keeps state from an earlier load out of the
                        // rebuilt history.
                        SyncContext.Clear();
                        var uri = new Uri(this._formStateHandlerTemp.Current.CurrentFolderUrl);
                        ContainerLocation currentState = new Cytefen.LocationData.SharePoint.Location.ContainerLocation(this._formStateHandlerTemp.Current.CurrentFolderUrl);
                        var result1 = currentState.GetChildren();
                        if (result1.Items != null)
                        {
                            var taskList = new List<Task>();
                            foreach (ISearchItem item in result1.Items)
                            {
                                if (ApplicationContext.Instance.IsItInOpenFolderMode || this.IsLoaded)
                                {
                                    taskList.Add(Task.Run(() =>
                                    {
                                        try
                                        {
                                            // When the size property is missing or blank, the size
                                            // stays 0. A value of -1 is shown as "unknown size"
                                            // further down and marks the size as not accessible.
                                            var fileSizeLongVl = item.PropertyValues.Where(p => p.Key == "File_x005f_x0020_x005f_Size").Select(p => p.Value)?.FirstOrDefault()?.GetValue();
                                            long fileSizeLong = 0;
                                            if (fileSizeLongVl != null && !string.IsNullOrWhiteSpace(fileSizeLongVl.ToString()))
                                            {
                                                fileSizeLong = Convert.ToInt64(fileSizeLongVl.ToString());
                                            }

                                            var fileSize = Cytefen.Connect.Controllers.Utility.Utils.GetFileSizeForDisplay(fileSizeLong);
                                            var extensionVl = item.PropertyValues.Where(p => p.Key == "File_x005f_x0020_x005f_Type").Select(p => p.Value)?.FirstOrDefault()?.GetValue();
                                            string extension = extensionVl != null ? extensionVl.ToString().Trim() : string.Empty;

                                            var customFileName1 = item.PropertyValues.Where(p => p.Key == "Title").Select(p => p.Value)?.FirstOrDefault()?.GetValue();

                                            var modifiedValue = item.PropertyValues.Where(p => p.Key == "Modified").Select(p => p.Value)?.FirstOrDefault()?.GetValue();

                                            var trackMeBaseList = ApplicationContext.Instance.CacheOpenFolder;

                                            // If a tracked entry has the same URL, its custom file
                                            // name is used instead of the item's Title.
                                            var trackedMe = trackMeBaseList.Where(T => T.ItemUrl == item.LocationInformation.LocationUrl)?.FirstOrDefault();
                                            string customFileName;
                                            if (trackedMe == null)
                                            {
                                                customFileName = customFileName1?.ToString();
                                            }
                                            else
                                            {
                                                customFileName = trackedMe.CustomFileName;
                                            }
                                            // A missing Modified value converts to
                                            // DateTime.MinValue instead of throwing. For example,
                                            // 2024-03-05 14:07 becomes "05-03-2024" and "14:07".
                                            var resquestedDate = Convert.ToDateTime(modifiedValue);
                                            var date = resquestedDate.ToString("dd-MM-yyyy");
                                            var displayTime = resquestedDate.ToString("H:mm");
                                            var modified = this.GetModifiedDateString(date, displayTime);
                                            var locationName = item.LocationInformation.LocationName;
                                            var siteName = item.LocationInformation.SiteName;
                                            var breadCrum = $"Root > {siteName}";

                                            bool sizeAccessible = true;

                                            if (fileSizeLong == -1)
                                            {
                                                fileSize = "unknown size";
                                                sizeAccessible = false;
                                            }

                                            var connectoMessage = $"{fileSize} {modified}, {breadCrum}";

                                            AddFileLogHistoryItemGenerateTree(locationName, item.LocationInformation.LocationUrl, DateTime.Now, customFileName, "Place in folder", siteName, item.LocationInformation.WebUrl, extension, breadCrum, fileSizeLong, date, displayTime, connectoMessage, sizeAccessible);

                                        }
                                        catch (Exception ex)
                                        {
                                            // An item that fails is only written to the console
                                            // and skipped, so one bad item does not stop the rest
                                            // from loading.
                                            Console.WriteLine(ex.Message);
                                        }
                                    }));
                                }
                            }
                            // Waiting for every item ensures the history is complete before the
                            // table and tree are queried.
                            await Task.WhenAll(taskList);
                            SyncContext.Clear();
                        }
                    });
                    // Load table
                    await QueryDataAndUpdateTreeViewAsync(fromNewFolder);
                }
            });
        }
#endif
        /// <summary>
        ///  It is using for reload / fresh Place my file
        /// </summary>
        /// <param name="locationType"></param>
        /// <returns></returns>
        public async Task ReloadOpenFolderItems(SharePointLocationType locationType)
        {
#if OLDER_VERSION // left out of the build: the older reload that rebuilt breadcrumbs and the quick-access tree around the library (ApplicationContext, GetLocationBreadCrumbNodes, CreateDefaultLocationMenuItems, RestoreLocationTree exist nowhere); the reload below is ReloadOpenFolderItems(bool) in OpenFolder.ReloadAndDialogs
            await this.Dispatcher.InvokeAsync(async () =>
            {
                if (ApplicationContext.Instance.IsItInOpenFolderMode || this.IsLoaded)
                {
                    // Load table
                    await QueryDataAndUpdateTreeViewAsync(false);
                    // After a rename, the tree is searched for the library ("sp_itdl") whose name
                    // matches the current container name. The breadcrumbs and quick-access tree
                    // are rebuilt around that library.
                    foreach (var treeItem in TreeViewRecords)
                    {
                        var nodedictionaryValue = treeItem.DictionaryValue;
                        var itemType = await nodedictionaryValue.FieldValueItem.FieldValues["DocIcon"].GetValue();

                        // Determine the default sorting field internal name for the location type.
                        var sortFieldInternalName = GetDefaultSortFieldInternalNames(locationType).FirstOrDefault(fvk => nodedictionaryValue.FieldValueItem.FieldValues.ContainsKey(fvk));
                        var itemName = string.IsNullOrWhiteSpace(sortFieldInternalName) ? string.Empty : await nodedictionaryValue.FieldValueItem.FieldValues[sortFieldInternalName]?.GetValue();
                        bool addTotree = false;
                        if (string.Equals(itemType?.ToString(), "sp_itdl", StringComparison.InvariantCultureIgnoreCase) && string.Equals(itemName?.ToString(), this._formStateHandlerTemp.Current.ContainerLocation?.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            currentNode = null;
                            addTotree = true;
                            string parentNodeName = siteNodes.First().Name;
                            locationBreadCrumbs.Clear();
                            locationBreadCrumbs.Add(siteNodes.First());
                            var itemsAdded = GetLocationBreadCrumbNodes(this._formStateHandlerTemp.Current.ContainerLocation.LocationInformation.LocationUrl, parentNodeName, itemName.ToString(), false, null);
                            if (itemsAdded.Value > 0)
                            {
                                trvQuickAccess.Items.Clear();
                                trvQuickAccess.ItemsSource = null;
                                CreateDefaultLocationMenuItems(false);

                                if (!ApplicationContext.Instance.IsPinnedFilesSyncing && trvQuickAccess.Items.Count == 0)
                                {
                                    if (!ApplicationContext.Instance.IsPinnedFilesSyncing)
                                    {
                                        await ApplicationContext.Instance.QueueASyncPinnedItemsSync().ContinueWith(async (task) =>
                                        {
                                            this.Dispatcher.Invoke(() => LoadQuickAccessTreeView());

                                        });
                                    }
                                }
                                if (currentNode == null)
                                {
                                    // This takes the fourth quick-access item by position. It
                                    // depends on the order in which CreateDefaultLocationMenuItems
                                    // builds the default nodes, and it throws if there are fewer
                                    // than four.
                                    currentNode = trvQuickAccess.Items[3] as SiteNode;
                                    if (currentNode != null)
                                    {
                                        currentNode.IsExpanded = true;
                                    }
                                }
                                if (locationBreadCrumbs.Count > 0)
                                {
                                    if (_isFromTeams)
                                    {
                                        var currentlocationInformation = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)this._formStateHandlerTemp.Current.ContainerLocation.LocationInformation;
                                        // For Teams, the breadcrumb children are searched for the
                                        // first one whose name contains the current site name. Its
                                        // URL replaces the location being restored; if none
                                        // matches, the current location is restored unchanged.
                                        var foundItem = locationBreadCrumbs.SelectMany(item => item.Children, (parent, child) => new { ParentName = parent.Name, child.Name, child.LocationUrl })
                                                      .Where(f => f.Name.Contains(currentlocationInformation.SiteName))
                                                      .Select(f => f.LocationUrl).FirstOrDefault();
                                        if (foundItem != null)
                                        {
                                            currentlocationInformation = new SharePointLocationInformation(foundItem.ToString());
                                        }
                                        RestoreLocationTree(currentlocationInformation);
                                    }
                                    else
                                    {
                                        RestoreLocationTree((Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)this._formStateHandlerTemp.Current.ContainerLocation.LocationInformation);
                                    }

                                }
                            }
                        }
                    }
                }
            });
#endif
            // A renamed or deleted folder changes the folder tree too.
            await ReloadOpenFolderItems(locationType == SharePointLocationType.Folder);
        }

        private void btnMultiDelete_Click(object sender, RoutedEventArgs e)
        {
            if (FileLocationPathList != null && FileLocationPathList.Count > 0)
            {
                var fileMetaData = FileLocationPathList[0].Split(_splitChar);
                var url = fileMetaData[0];
                var serverBasePath = new Uri(fileMetaData[1]).GetLeftPart(System.UriPartial.Authority);
                string folderPath1 = url.Substring(0, url.LastIndexOf("/"));
                Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog dialog = null;
                // The name shown in the dialog is the first file's parent folder name, not a file
                // name. The dialog also shows how many items are selected.
                var fileName = folderPath1.Substring(folderPath1.LastIndexOf("/") + 1);
                var dialogModel = ModalPopUpHelper.ShowDeleteModal(Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle, fileName, FileLocationPathList.Count(), async (parameter) =>
                {
                    if (dialog != null)
                    {
                        dialog.Close();
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        Globals.ThisAddIn.TpControl.ShowLoader();
                    });
                    // The whole list is sent in one call. A single false result reports a general
                    // delete error, and the cache is cleared only when it succeeds.
                    if (await FileOperations.DeleteMultipleFiles(FileLocationPathList).ConfigureAwait(false))
                    {
                        LogHistoryCacheClear(e);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(Connect.Resources.Resources.CytefenResource.DeleteFileErrorMessage, Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        Globals.ThisAddIn.TpControl.HideLoader();
                    });
                    ReloadOpenFolderItems().ConfigureAwait(false);
                });
                dialog = dialogModel;
                dialog.ShowDialog();
            }
        }

        private async void BtnMultiDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadActionEvent?.Invoke(sender, e);
        }

        private void BtnMultiCopy_Click(object sender, RoutedEventArgs e)
        {
            CopyActionEvent?.Invoke(this, e);
        }

        public void HideLocationShowRefiner()
        {
            StackLocation.Visibility = Visibility.Collapsed;
            StackSearchRefiner.Visibility = Visibility.Visible;
        }
        public void HideRefinerShowLocation()
        {
            StackLocation.Visibility = Visibility.Visible;
            StackSearchRefiner.Visibility = Visibility.Collapsed;
            trvFolderView.Visibility = Visibility.Visible;
        }
        public string GetTheExtension(string fileDetails)
        {
            // Only the part before the first split character is used, then the text after the last
            // '.'. For example, "Marketing.jpeg" gives "jpeg". A name without a dot returns the
            // whole name.
            string[] localLastFileExt = fileDetails.Split(_splitChar)[0].Split('.');
            return localLastFileExt[localLastFileExt.Length - 1];
        }
        public void ShowMultipleTopBarMenuView()
        {
            grdSingleSelectMenu.Visibility = Visibility.Collapsed;
            grdMultiSelectMenu.Visibility = Visibility.Visible;
            grdFolderSelectMenu.Visibility = Visibility.Collapsed;
        }
        public void ShowFolderTopBarMenuView()
        {
            grdSingleSelectMenu.Visibility = Visibility.Collapsed;
            grdMultiSelectMenu.Visibility = Visibility.Collapsed;
            grdFolderSelectMenu.Visibility = Visibility.Visible;
            StackLocation.Visibility = Visibility.Visible;
            trvFolderView.Visibility = Visibility.Visible;
        }

        public void HideMultipleTopBarMenuView(string selectedFileLocation)
        {
            // Blocks the UI thread until the OneDrive check completes.
            var isFromOneDrive = OneDriveUrlVerifier.IsOneDriveUrl(selectedFileLocation).Result;
            var selectedDetails = selectedFileLocation.Split(_splitChar);

            // With two or more parts, the tree is rooted from the current container or the saved
            // location, not from the path itself. Overrides apply in order: child sites use
            // SiteUrl, a case uses FolderUrl, and OneDrive uses ListUrl, with the last match
            // winning.
            if (selectedDetails.Count() > 1)
            {
                var serverBasePath = selectedDetails[0];
                var webUrl = selectedDetails[1];
                SharePointLocationInformation slInfo = null;
                if (_formStateHandlerTemp.Current.ContainerLocation != null)
                {
                    slInfo = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)_formStateHandlerTemp.Current.ContainerLocation.LocationInformation;
                }
                else if (_locationInformation != null)
                {
                    slInfo = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)_locationInformation;
                }
                if (slInfo != null)
                {

                    var siteUrl = slInfo.WebUrl;
                    if (_showChildSites)
                    {
                        siteUrl = slInfo.SiteUrl;
                    }
                    else
                    {
                        siteUrl = slInfo.WebUrl;
                    }
                    if (_isFromCase)
                    {
                        siteUrl = slInfo.FolderUrl;
                    }
                    if (isFromOneDrive)
                    {
                        siteUrl = slInfo.ListUrl;
                    }

                    LoadTreeView(siteUrl);
                }
            }
            else
            {
                var siteUrl = selectedDetails[0];
                LoadTreeView(siteUrl);
            }
            grdSingleSelectMenu.Visibility = Visibility.Visible;
            grdMultiSelectMenu.Visibility = Visibility.Collapsed;
            grdFolderSelectMenu.Visibility = Visibility.Collapsed;
            StackLocation.Visibility = Visibility.Visible;
            trvFolderView.Visibility = Visibility.Visible;
        }


        public void DisableTopBarMenuView()
        {
            grdSingleSelectMenu.Visibility = Visibility.Collapsed;
            grdMultiSelectMenu.Visibility = Visibility.Collapsed;
            grdFolderSelectMenu.Visibility = Visibility.Collapsed;
        }

        public void LoadTeamsTreeView(ObservableCollection<Team> teamsFolders)
        {
            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == Connect.Resources.Resources.CytefenResource.Teams)
                {
                    foreach (Team folder in teamsFolders)
                    {
                        SiteNode childNode = new SiteNode()
                        {
                            Name = folder.Name,
                            LocationUrl = folder.LibraryUrl,
                            Icon = "Svg-Teams",
                            IsImageVisible = Visibility.Visible,
                            Parent = Connect.Resources.Resources.CytefenResource.Teams,
                            Url = folder.Url

                        };
                        // A Teams URL beginning with "/" is relative and is prefixed with the web
                        // URL. Children whose resolved URL already exists are skipped, so loading
                        // again adds no duplicates.
                        if (folder.Url.StartsWith("/"))
                        {
                            childNode.LocationUrl = folder.WebUrl + folder.Url;
                        }
                        if (!node.Children.ToList().Exists(x => x.LocationUrl == childNode.LocationUrl))
                        {
                            node.Children.Add(childNode);
                        }
                    }
                }
            }
        }

        public void LoadRecentTreeView(ObservableCollection<Cytefen.Connect.ViewModel.FolderViewModel> recentFolders)
        {
            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == Connect.Resources.Resources.CytefenResource.Recent)
                {
                    foreach (var folder in recentFolders)
                    {
                        SiteNode childNode = new SiteNode()
                        {
                            Name = folder.LogLocationName,
                            LocationUrl = folder.PinnedFolderData.Location,
                            Icon = folder.PinnedFolderData.Icon ?? "sp_folder",
                            IsImageVisible = Visibility.Visible,
                            Parent = Connect.Resources.Resources.CytefenResource.Recent

                        };
                        // Relative locations are resolved against the root folder path before the
                        // duplicate check, so relative and absolute forms of the same place
                        // compare equal.
                        if (folder.PinnedFolderData.Location.StartsWith("/"))
                        {
                            childNode.LocationUrl = folder.RootFolderPath + folder.PinnedFolderData.Location;
                        }
                        if (!node.Children.ToList().Exists(x => x.LocationUrl == childNode.LocationUrl))
                        {
                            node.Children.Add(childNode);
                        }
                    }
                }
            }
        }
        public void LoadPinnedTreeView(ObservableCollection<Cytefen.Connect.ViewModel.FolderViewModel> pinnedFolders, bool refresh = false)
        {
            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == Connect.Resources.Resources.CytefenResource.Pinned)
                {
                    // Only the pinned list can be cleared first. Recent and Teams only add entries
                    // that are missing.
                    if (refresh)
                    {
                        node.Children.Clear();
                    }
                    foreach (var folder in pinnedFolders)
                    {
                        SiteNode childNode = new SiteNode()
                        {
                            Name = folder.LogLocationName,
                            LocationUrl = folder.PinnedFolderData.Location,
                            Icon = folder.FolderIcon ?? "sp_folder",
                            IsImageVisible = Visibility.Visible,
                            Parent = Connect.Resources.Resources.CytefenResource.Pinned,
                            FolderViewModel = folder

                        };
                        if (folder.PinnedFolderData.Location.StartsWith("/"))
                        {
                            childNode.LocationUrl = folder.RootFolderPath + folder.PinnedFolderData.Location;
                        }
                        if (!node.Children.ToList().Exists(x => x.LocationUrl == childNode.LocationUrl))
                        {
                            node.Children.Add(childNode);
                        }
                    }
                }
            }
        }

        private void RemovePinnedTreeviewItem(string locationUrl)
        {

            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == Connect.Resources.Resources.CytefenResource.Pinned)
                {
                    var unPinnedItem = node.Children.ToList().Where(x => x.LocationUrl == locationUrl).FirstOrDefault();
                    // If nothing matches the URL, the default is null and Remove leaves the
                    // children unchanged.
                    node.Children.Remove(unPinnedItem);

                }
            }
        }

        public void LoadQuickAccessTreeView(bool loadDefault = true)
        {
            if (loadDefault)
            {
                // The default location menu items: the quick-access groups (OpenFolder.QuickAccess).
                LoadQuickAccess();
            }
#if OLDER_VERSION // left out of the build: an older settings context (hSettingsContext, IfNullSettingsContext) exists nowhere; the pane fills the groups itself after this call (LoadPinned, LoadRecent, LoadTeams, LoadCompanyLinksData, LoadMyLinksData)
            if (hSettingsContext != null)
            {
                LoadRecentTreeView(hSettingsContext.RecentFilesFolders);
                LoadPinnedTreeView(hSettingsContext.PinnedFilesFolders);
                LoadMyLinksTreeView(hSettingsContext.MylinkslList);
                LoadCompanyLinksTreeView(hSettingsContext.CompanyLinkslList);
                LoadTeamsTreeView(hSettingsContext.TeamsFoldersList);
            }
            else
            {
                // When no settings context exists, one is created first. In that case the link
                // lists are not loaded; only recent, pinned and Teams are.
                this.IfNullSettingsContext();
                LoadRecentTreeView(hSettingsContext.RecentFilesFolders);
                LoadPinnedTreeView(hSettingsContext.PinnedFilesFolders);
                LoadTeamsTreeView(hSettingsContext.TeamsFoldersList);
            }
#endif

        }
        public void LoadCompanyLinksTreeView(ObservableCollection<ICompanyLink> companyLinks)
        {
            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == Connect.Resources.Resources.CytefenResource.CompanyLinks)
                {
                    foreach (var link in companyLinks)
                    {
                        SiteNode childNode = new SiteNode()
                        {
                            Name = link.Title,
                            LocationUrl = link.Url,
                            Icon = link.Icon,
                            IsImageVisible = Visibility.Visible,
                            Parent = Connect.Resources.Resources.CytefenResource.CompanyLinks
                        };
                        Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Favorite newFavorite = new Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Favorite(link.Title, link.Icon, link.Location, link.Settings, link.Type, null, link.ShowSitesType);
                        // The link URL is always taken from the LocationUrl element. It becomes
                        // null if that element is missing, replacing the link's Url.
                        string linkUrl = link.Location.Element("LocationUrl")?.Value;
                        childNode.Favorite = newFavorite;
                        childNode.LocationUrl = linkUrl;
                        // Company and personal links are added without a duplicate check, so
                        // calling this twice repeats them.
                        node.Children.Add(childNode);
                    }
                }
            }
        }
        public void LoadMyLinksTreeView(ObservableCollection<IMyLink> myLinks)
        {
            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == Connect.Resources.Resources.CytefenResource.MyLinks)
                {
                    foreach (var link in myLinks)
                    {
                        SiteNode childNode = new SiteNode()
                        {
                            Name = link.Title,
                            LocationUrl = link.Url,
                            Icon = link.Icon,
                            IsImageVisible = Visibility.Visible,
                            Parent = Connect.Resources.Resources.CytefenResource.MyLinks

                        };
                        Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Favorite newFavorite = new Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Favorite(link.Title, link.Icon, link.Location, link.Settings, link.Type, null, link.ShowSitesType);
                        var locationUrl = link.Location;
                        // Links without location XML keep their plain Url and get no favorite
                        // attached.
                        if (locationUrl != null)
                        {
                            string linkUrl = link.Location.Element("LocationUrl")?.Value;
                            childNode.Favorite = newFavorite;
                            childNode.LocationUrl = linkUrl;
                        }
                        node.Children.Add(childNode);
                    }
                }
            }
        }

        private async void LoadTreeView(string siteUrl)
        {
            // Suppresses a repeat load of the same site URL, compared case-insensitively, while
            // the elapsed ticks since the last load are still under
            // DuplicateTreeViewLoadProtectionTimeLimit. A different URL, or the same URL after the
            // limit, always reloads.
            if (string.Equals(_lastLoadedTreeViewUrl, siteUrl, StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.Now.Ticks - _lastLoadedTreeViewTime < DuplicateTreeViewLoadProtectionTimeLimit)
                {
                    return;
                }
            }
            // The URL and time are recorded before any await, so a second call that arrives while
            // this one is still awaiting is already treated as a duplicate.
            _lastLoadedTreeViewUrl = siteUrl;
            _lastLoadedTreeViewTime = DateTime.Now.Ticks;
            var isFromOneDrive = await OneDriveUrlVerifier.IsOneDriveUrl(siteUrl);
            var siteNodes = new List<SiteNode>();
            var parentNode = new SiteNode();
            SharePointLocationInformation newLocationInformation = new SharePointLocationInformation(siteUrl);
            var navigateState = _formStateHandlerTemp.Current;
            // Replaces the container on the shared form state. Everything after this, including
            // QueryDataAndUpdateTreeViewAsync, works against this new location.
            navigateState.ContainerLocation = await GetContainerByLocationInformationAsync(newLocationInformation);
            var title = await _formStateHandlerTemp.Current.ContainerLocation.GetTitle();
            var currentLocationInformation = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)this._formStateHandlerTemp.Current.ContainerLocation.LocationInformation;

            Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation currentlocationInformation = null;
            // The location that decides which folder is expanded and selected comes from the first
            // available source. The checks run in order: the main form state's container, then the
            // first selected path, then _locationInformation. If all three are absent it stays
            // null.
            if (_formStateHandler.Current.ContainerLocation != null)
            {
                currentlocationInformation = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
            }
            else if (FileFolderLocationPathList.Count > 0)
            {
                currentlocationInformation = new Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation(FileFolderLocationPathList[0]);
            }
            else if (_locationInformation != null)
            {
                currentlocationInformation = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)_locationInformation;
            }


            // Load table
            await QueryDataAndUpdateTreeViewAsync(false);


            var itemlocationInformation = default(Cytefen.LocationData.Abstraction.Location.ILocationInformation);
            foreach (var item in TreeViewRecords)
            {
                var dictionaryValue = item.DictionaryValue;

                // Extract LocationInformation from possible sources.
                if (dictionaryValue.FieldValueItem is Cytefen.LocationData.Abstraction.Location.IHandlerItem handlerItem)
                {
                    itemlocationInformation = handlerItem.LocationInformation;
                }
                else if (dictionaryValue.FieldValueItem is Cytefen.LocationData.Abstraction.Location.IContainerLocation containerLocation)
                {
                    itemlocationInformation = containerLocation.LocationInformation;
                }
                else if (dictionaryValue.FieldValueItem is Cytefen.LocationData.Abstraction.Search.ISearchContainer searchContainer)
                {
                    itemlocationInformation = searchContainer.LocationInformation;
                }
                else if (dictionaryValue.FieldValueItem is Cytefen.LocationData.Abstraction.Search.ISearchItem searchItem)
                {
                    itemlocationInformation = searchItem.LocationInformation;
                }

                var locationInformation = (Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation)itemlocationInformation;

                // Check if it's okay to continue and evaluate sampled content item.
                if (itemlocationInformation is not null && (!_isFromTeams || currentlocationInformation.FolderUrl.Contains(locationInformation.FolderUrl)))
                {
                    /*** Although it may be tempting to abstract common elements of this tree view building, keep in mind that 
                         * we don't really know where these tree view dependencies are. ***/

                    // Indicate criteria for the item to be added to the tree.
                    bool addTotree = false;

                    // Get properties of the item for evaluation.
                    var itemType = await item.DictionaryValue.FieldValueItem.FieldValues["DocIcon"].GetValue();
                    // Takes the first default sort field for this location type that the item
                    // actually carries. If none is present, the name becomes empty instead of
                    // throwing on a missing key.
                    var sortFieldInternalName = GetDefaultSortFieldInternalNames(locationInformation.LocationType).FirstOrDefault(fvk => item.DictionaryValue.FieldValueItem.FieldValues.ContainsKey(fvk));
                    var itemName = string.IsNullOrWhiteSpace(sortFieldInternalName)
                        ? string.Empty
                        : await item.DictionaryValue.FieldValueItem.FieldValues[sortFieldInternalName]
                            ?.GetValue();

                    //This is for Site Level Show child sites
                    if (_showChildSites)
                    {
                        // Child-site mode also lets webs ("sp_web") into the tree. Folder mode
                        // only admits libraries and folders.
                        if (Convert.ToString(itemType) == "sp_web" || Convert.ToString(itemType) == "sp_itdl" || Convert.ToString(itemType) == "sp_folder" || Convert.ToString(itemType) == "folder")
                        {
                            addTotree = true;
                        }
                    }
                    else //This is for Any Sub Folder Level
                    {
                        if (Convert.ToString(itemType) == "sp_itdl" || Convert.ToString(itemType) == "sp_folder" || Convert.ToString(itemType) == "folder")
                        {
                            addTotree = true;
                        }
                    }

                    // Check whether the item should be added to the tree.
                    if (addTotree)
                    {
                        // Add parent tree node if necessary.
                        if (parentNode.Name == null)
                        {
                            parentNode.Name = title;
                            //This is for Site Level Show child sites
                            if (_showChildSites)
                            {
                                parentNode.LocationUrl = locationInformation.SiteUrl;
                            }
                            else //This is for Folder Level
                            {
                                parentNode.LocationUrl = locationInformation.WebUrl;
                            }

                            // The overrides run in order, so the last one that applies wins.
                            // OneDrive beats the case URL, and the case URL beats the site or web
                            // URL.
                            if (_isFromCase)
                            {
                                parentNode.LocationUrl = siteUrl;
                            }

                            if (isFromOneDrive)
                            {
                                parentNode.LocationUrl = locationInformation.ListUrl;
                            }
                            parentNode.Icon = "sp_web";
                            if (isFromOneDrive)
                            {
                                parentNode.Icon = "sp_onedrive";
                                parentNode.Name = "OneDrive";
                            }
                            parentNode.IsExpanded = true;
                        }

                        // Evaluate wherether the item the foldered item it can be expanded.
                        var isExpanded = false;
                        var isSelected = false;
                        // This is a substring match, so an item whose folder URL is a prefix of
                        // the current location is both expanded and selected. Every ancestor
                        // folder on the path therefore opens.
                        if (currentlocationInformation is not null && currentlocationInformation.LocationUrl.Contains(locationInformation.FolderUrl))
                        {
                            isExpanded = true;
                            isSelected = true;
                        }

                        // Create tree node and children as required.
                        var childNode = new SiteNode()
                        {
                            Name = Convert.ToString(itemName),
                            LocationUrl = locationInformation.FolderUrl,
                            Icon = Convert.ToString(itemType),
                            IsExpanded = isExpanded,
                            IsSelected = isSelected,
                            IsLoadOnDemandEnabled = false
                        };
                        if (isExpanded)
                        {
                            // Only expanded nodes load their children eagerly. The others have
                            // load-on-demand disabled and start with no children.
                            await GetChildsRecursive(childNode, locationInformation.FolderUrl);
                        }

                        // Add a tree node at this level if the node and site assets don't match. Otherwise, it's redundant.
                        if (childNode is not null && !LooksLikeItMightBeSiteAssets(childNode))
                        {
                            parentNode.Children.Add(childNode);
                        }
                    }
                }
            }

            // Update tree view.
            if (_isFromCase && parentNode.Name == null && parentNode.Name == null)
            {
                parentNode.Name = title;
                parentNode.LocationUrl = siteUrl;
                parentNode.Icon = currentlocationInformation.LocationType.ToString().ToLower();
                parentNode.IsExpanded = true;
            }
            if (isFromOneDrive && parentNode.Name == null && parentNode.Name == null)
            {
                parentNode.Name = title;
                parentNode.LocationUrl = currentlocationInformation.ListUrl;
                parentNode.Icon = "sp_onedrive";
                parentNode.Name = "OneDrive";
                parentNode.IsExpanded = true;
            }
            // The tree always gets exactly one root node, even when it has no children.
            siteNodes.Add(parentNode);
            trvFolderView.ItemsSource = siteNodes;
        }
        static private bool LooksLikeItMightBeSiteAssets(SiteNode siteNode)
        {
            return (siteNode is not null && siteNode.LocationUrl?.EndsWith("/SiteAssets", StringComparison.OrdinalIgnoreCase) == true && siteNode.Icon == "sp_itdl");
        }
    }
}
