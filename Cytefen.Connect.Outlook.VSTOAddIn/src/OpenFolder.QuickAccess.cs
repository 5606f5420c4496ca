#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.NavigateControls;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.Connect.WpfControls.Settings.Objects;
using GridViewLength = Telerik.Windows.Controls.GridViewLength;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
  using Outlook = Microsoft.Office.Interop.Outlook;

  /// <summary>
  /// Interaction logic for OpenFolder.xaml
  /// </summary>
  public partial class OpenFolder  : UserControl
  {
    private async void LoadQuickAccess()
    {
      QuickAccessSiteNodes = new ObservableCollection<SiteNode>();

      SiteNode pinnedNode = new SiteNode
      {
        Name = CytefenResource.Pinned,
        IsExpanded = false,
        IsSelected = false,
        LocationUrl = "",
        Icon = "folder", // Set the appropriate icon
        IsImageVisible = Visibility.Collapsed,
        IsBold = true
      };

      SiteNode companyLinksNode = new SiteNode
      {
        Name = CytefenResource.CompanyLinks,
        IsExpanded = false,
        IsSelected = false,
        LocationUrl = "",
        Icon = "folder", // Set the appropriate icon
        IsImageVisible = Visibility.Collapsed,
        IsBold = true
      };

      SiteNode myLinksNode = new SiteNode
      {
        Name = CytefenResource.MyLinks,
        IsExpanded = false,
        IsSelected = false,
        LocationUrl = "",
        Icon = "folder", // Set the appropriate icon
        IsImageVisible = Visibility.Collapsed,
        IsBold = true
      };

      SiteNode teamsNode = new SiteNode
      {
        Name = CytefenResource.Teams,
        IsExpanded = false,
        IsSelected = false,
        LocationUrl = "",
        Icon = "Svg-Teams", // Set the appropriate icon
        IsImageVisible = Visibility.Collapsed,
        IsBold = true
      };

      SiteNode recentlyFavouriteNode = new SiteNode
      {
        Name = CytefenResource.Recent,
        IsExpanded = false,
        IsSelected = false,
        LocationUrl = "",
        Icon = "folder", // Set the appropriate icon
        IsImageVisible = Visibility.Collapsed,
        IsBold = true
      };
      var quickAccessItemList = Globals.ThisAddIn.QuickAccessItemList;
      QuickAccessSiteNodes = new ObservableCollection<SiteNode>();
      // Nodes are added in the order of the saved quick-access list, so the user's ordering
      // decides which group comes first and is opened automatically.
      foreach (CheckBoxItem c in quickAccessItemList)
      {
        var name = c.Name;
        string resourceTranslation = CytefenResource.ResourceManager.GetString(name, new System.Globalization.CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
        // Matches by comparing the translated resource text, so a quick-access item is only
        // recognised when its Name is a resource key whose translation in the current culture
        // equals one of the group labels.
        if (resourceTranslation == CytefenResource.Teams && c.IsChecked)
        {
          QuickAccessSiteNodes.Add(teamsNode);
        }
        if (resourceTranslation == CytefenResource.MyLinks && c.IsChecked)
        {
          QuickAccessSiteNodes.Add(myLinksNode);
        }
        if (resourceTranslation == CytefenResource.CompanyLinks && c.IsChecked)
        {
          QuickAccessSiteNodes.Add(companyLinksNode);
        }
        if (resourceTranslation == CytefenResource.Pinned && c.IsChecked)
        {
          QuickAccessSiteNodes.Add(pinnedNode);
        }
        if (resourceTranslation == CytefenResource.Recent && c.IsChecked)
        {
          QuickAccessSiteNodes.Add(recentlyFavouriteNode);
        }
      }
      // With no group checked, nothing is expanded or opened and the tree is shown empty.
      if (QuickAccessSiteNodes.Count > 0)
      {
        QuickAccessSiteNodes[0].IsExpanded = true;
        QuickAccessSiteNodes[0].IsSelected = true;
      }
      // The item source is assigned before the first group is opened, so the tree already shows
      // the groups while that group's content loads.
      trvQuickAccess.ItemsSource = QuickAccessSiteNodes;
      if (QuickAccessSiteNodes.Count > 0)
      {
        await OpenQuickAccessItem(QuickAccessSiteNodes[0]);
      }
      trvQuickAccess.Visibility = Visibility.Visible;
      InitializeTreeViewContextMenuItems();
    }
    private async void Mylinks_OnDrop(object sender, DragEventArgs e)
    {
      try
      {
        var myLink = ((FolderNameAndPath)sender).DataContext as IMyLink;
        // Only document-library and folder links accept dropped mail; drops on any other link type
        // are ignored.
        if (myLink.Icon == "sp_itdl" || myLink.Icon == "sp_folder")
        { 
          var selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
          XElement location = myLink.Location;
          string parentWebUrl = location.Element("WebUrl")?.Value;

          // A drop of several selected mails goes through the multi-file upload path, unless a
          // mail was dragged from the unfiled list; the code below handles that or a single item.
          if (selection.Count > 1 && !e.Data.GetDataPresent("dragEmailID"))
          {
            CurrentFolderUrl = myLink.Url;
            ParentFolderUrl = myLink.Url;
            ParentWebUrl = parentWebUrl;
            NavigateQuickAccessUploadSelectedMailsToParentFolder();
            await UploadMultipleFilesAsync();
          }
          else
          {
            Globals.ThisAddIn.TpControl.ShowLoader();

            CurrentFolderUrl = myLink.Url;
            ParentFolderUrl = myLink.Url;
            ParentWebUrl = parentWebUrl;

            Outlook.MailItem item = null;
            var uploadAttachment = CytefenConnectSettings.Instance.SettingUploadAttachments;
            // Dropping an attachment forces attachments to be uploaded whatever the user setting
            // says.
            if (AttachmentDrop)
            {
              uploadAttachment = true;
            }
            var uploadResults = new List<IUploadStatus>();
            // A "dragEmailID" payload means the drag came from the unfiled-mail list, not from the
            // explorer selection.
            if (e.Data.GetDataPresent("dragEmailID"))
            {
              var draggedEmailId = Convert.ToString(e.Data.GetData("dragEmailID"));
              var unloggedMailIdList = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;
              // The dragged ID is added to the shared unfiled list, and every mail in that list is
              // then uploaded, not just the dragged one.
              if (!unloggedMailIdList.Contains(draggedEmailId))
              {
                unloggedMailIdList.Add(draggedEmailId);
              }

              if (unloggedMailIdList != null && unloggedMailIdList.Count > 0)
              {
                Globals.ThisAddIn.Application.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);

                List<IUploadStatus> fileUploadStatus = new List<IUploadStatus>();
                foreach (var item1 in unloggedMailIdList)
                {
                  // GetItemFromID returns null for an ID that is no longer valid, and the as-cast
                  // returns null for anything that is not a mail item. Such IDs are skipped so the
                  // remaining mails are still uploaded.
                  Outlook.MailItem mailItem = null;
                  try
                  {
                    mailItem = Globals.ThisAddIn.Application.GetNamespace("MAPI").GetItemFromID(item1) as Outlook.MailItem;
                  }
                  catch (Exception caught)
                  {
                    Logger.LogError(caught, "Failed to get mail item from ID in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                  }
                  if (mailItem == null)
                  {
                    continue;
                  }

                  fileUploadStatus = await Controller.EmailController.UploadMailAndAttachmentAsync(
                      mailItem,
                      parentWebUrl,
                      ParentFolderUrl,
                      $"{mailItem.Subject}.eml",
                      uploadAttachment,
                      null,
                      postFix: "",
                      isCase: false,
                      uploadMail: true);

                  uploadResults.AddRange(fileUploadStatus);
                  // Failures while handling the results of one mail are logged, and the loop still
                  // goes on to the next mail.
                  try
                  {
                    // The true flag marks a mail that came from the unfiled list; selection
                    // uploads below pass false.
                    var emailLogEventArgs = new EmailLogEventArgs(item1, true);
                    ProcessUploadResults(fileUploadStatus, emailLogEventArgs);
                  }
                  catch (Exception caught)
                  {
                    Logger.LogError(caught, "Failed to upload results or get status of upload result.Went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                  }
                }

                // The unfiled list is re-read after the uploads, and the unfiled-mail panel is
                // reloaded only if mails are still left unfiled.
                var refreshUnloggedMaill = NotificationController.GetUnloggedMailsXmlToList();
                Dispatcher?.Invoke(() =>
                {
                  if (!(refreshUnloggedMaill.Count <= 0))
                  {
                    Common.CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, false);
                  }
                });
                SelectNotificationBottomBarEvent?.Invoke(this, EventArgs.Empty);
              }
            }
            else
            {
              foreach (var item1 in selection)
              {
                // Selected items that are not mail, such as meetings or tasks, are skipped.
                if (item1 is Outlook.MailItem)
                {
                  item = (Outlook.MailItem)item1;
                  var fileUploadStatus = await Controller.EmailController.UploadMailAndAttachmentAsync(item,
                                   parentWebUrl,
                                   ParentFolderUrl,
                                   $"{item.Subject}.eml",
                                   uploadAttachment,
                                   null,
                                   postFix: "",
                                   isCase: false,
                                   uploadMail: true);

                  uploadResults.AddRange(fileUploadStatus);
                  EmailLogEventArgs emailLogEventArgs = new EmailLogEventArgs(item.EntryID, false);

                  ProcessUploadResults(fileUploadStatus, emailLogEventArgs);
                }
              }
            }

            // Runs once after all uploads, so over-long path warnings from every mail in the drop
            // are shown together.
            Controller.EmailController.ShowPathUrlTooLongMessageIfAny(uploadResults);
          }
        }
      }
      catch (Exception caught)
      {
        Logger.LogError(caught, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
      }
      finally
      {
        // Hides the loader on every exit path, including the multi-select branch, which never
        // showed it here.
        Globals.ThisAddIn.TpControl.HideLoader();
      }
    }
    public async Task OpenContainer(bool fromTree, Favorite favorite, string locationUrl, bool isFromTeams, bool isFromCase, string teamLocationUrl = "", bool isNavigateFromSearch = false)
    {
      try
      {
        _selectedRefiners.Clear();

        _isFromTeams = isFromTeams;

        _isFromCase = isFromCase;

#if OLDER_VERSION // left out of the build: this OpenContainer(bool fromTree, Favorite, ...) overload is called by nobody (the pane and the view call OpenContainer(string locationUrl, string openfromfolder, ...) in OpenFolder.xaml.cs); its OneDrive check only feeds LoadDataInSearchExplorer below (UtilityFunctions.OneDriveUrlVerifier is Cytefen.Connect.Controllers.UtilityFunctions.OneDriveUrlVerifier in 007)
        var isFromOneDrive = await UtilityFunctions.OneDriveUrlVerifier.IsOneDriveUrl(locationUrl);
#endif

        // The Teams and case location URLs are set only while still empty, so the first value
        // passed in sticks for later navigation.
        if (string.IsNullOrEmpty(_teamslocationUrl))
        {
          _teamslocationUrl = teamLocationUrl;
        }
        if (string.IsNullOrEmpty(_caseLocationUrl))
        {
          if (favorite?.ShowSites == ShowSitesTypes.Case)
          {
            var location = favorite.Location;
            var siteUrl = location.Element("SiteUrl")?.Value;
            var uri = new Uri(location.Element("LocationUrl")?.Value).GetLeftPart(UriPartial.Authority).TrimEnd('/');

            _caseLocationUrl = $"{uri}{siteUrl}";
          }
        }

        if (!fromTree)
        {
          _showChildSites = false;
        }

        fav.Background = Brushes.White;
        recent.Background = Brushes.White;
        companylinks.Background = Brushes.White;

        if (_isInitializeState == false)
        {
          // InitializeState runs once per control, on the first container opened; later calls skip
          // it while _isInitializeState stays true.
          InitializeState();
        }
        txtBlockNoItem.Visibility = Visibility.Hidden;
        openFolderPart.Visibility = Visibility.Hidden;
        grdSearchExplorerResult.Visibility = Visibility.Visible;
        // Awaiting the Task returned by Dispatcher.Invoke lets the method continue only after the
        // grid has finished loading.
#if OLDER_VERSION // left out of the build: LoadDataInSearchExplorer (filling grdSearchExplorerResult for a favourite) exists nowhere, and this OpenContainer(bool fromTree, Favorite, ...) overload is called by nobody, so no job reaches it
        await Dispatcher.Invoke(async () =>
        {
          await LoadDataInSearchExplorer(favorite, locationUrl, isFromOneDrive);
        });
#endif
        if (isNavigateFromSearch)
        {
          IsNavigateFromSearch = true;
        }

        Globals.ThisAddIn.PreviousBottomBarButtonSelection = "navigate";

        ConnectWpfAppTools.GetCurrentDispatcher().Invoke(() =>
        {
          // Toggling the column width from Auto to a fixed 260 and back, with a layout pass after
          // each change, makes the grid re-measure its columns against the newly loaded rows.
          grdSearchExplorerResult.ColumnWidth = GridViewLength.Auto;
          grdSearchExplorerResult.UpdateLayout();
          grdSearchExplorerResult.ColumnWidth = 260; grdSearchExplorerResult.UpdateLayout(); grdSearchExplorerResult.ColumnWidth = GridViewLength.Auto;
        });
      }
      catch (Exception caught)
      {
        Logger.LogError(caught, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
      }
      finally
      {
        Dispatcher.Invoke(() =>
        {
        });
      }
    }
  }
}
