/*
 * Static helpers for the add-in's notification panel and for SharePoint files and locations,
 * reaching all UI state through Globals.ThisAddIn.TpControl. ReloadUnloggedMail puts a list of
 * unlogged emails into the notification view models and shows or hides panels to match.
 * GetFileAbsolutePathCollectionAsync downloads the selected folder entries into a new temporary
 * folder. IsLocationStillExistAsync probes a URL through GetContainerByLocationInformationAsync
 * and turns one kind of failure into false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Common
{
  public class CytefenCommon
  {
    private static readonly ILogger _logger = SerilogLogger.CreateLogger<CytefenCommon>();

    /// <summary>
    /// Updates the unlogged-email list and notification panels; if the UI throws partway, earlier
    /// assignments stay in place and the error is only logged.
    /// </summary>
    public static void ReloadUnloggedMail(List<UnloggedEmails> refreshUnloggedMaill, bool showDoublePane)
    {
      try
      {
        // The sync-error count is taken before sorting, and a null list gives 0.
        Globals.ThisAddIn.TpControl.LogNotificationViewModel.NumberOfEmailsWithSyncError = refreshUnloggedMaill?.Count ?? 0;
        // Sorting makes a new list ordered newest first by SentOnDateTime, so the caller's list
        // keeps its order.
        refreshUnloggedMaill = refreshUnloggedMaill?.OrderByDescending(o => o.SentOnDateTime).ToList();
        // The bound collection is replaced rather than edited, and a null list becomes an empty
        // collection.
        Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.UnloggedEmailsViewModel.UnloggedEmailObservableCollection = new ObservableCollection<UnloggedEmails>(refreshUnloggedMaill ?? new List<UnloggedEmails>());
        Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.IsMultipleSelected = false;
        // The "no notification" text is hidden first so that it shows only when the empty branch
        // below turns it on again.
        Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.txtBlockNoNotification.Visibility = Visibility.Hidden;
        // The panel is forced open when the caller asks for the double pane or when the last
        // bottom-bar choice was "notification".
        if (showDoublePane || Globals.ThisAddIn.PreviousBottomBarButtonSelection == "notification")
        {
          Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.HideConversationHistory();
          Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.Visibility = Visibility.Visible;
          Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail.Visibility = Visibility.Visible;
        }

        // With nothing to show, the success and log-email grids are hidden as well.
        if (refreshUnloggedMaill == null || refreshUnloggedMaill.Count == 0)
        {
          Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.txtBlockNoNotification.Visibility = Visibility.Visible;
          Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.grdEmaiLogSuccess.Visibility = Visibility.Hidden;
          Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.grdLogEmail.Visibility = Visibility.Hidden;
          if (showDoublePane || Globals.ThisAddIn.PreviousBottomBarButtonSelection == "notification")
          {
            Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ShowLogNoNotificationView();
          }
        }
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex.ToString());
      }
    }
    
    /// <summary>
    /// Downloads the files selected in the folder view (entries "relative path|absolute URL of
    /// their web") into a new temporary folder and returns the local paths, e.g. for the clipboard.
    /// </summary>
    public static async Task<StringCollection> GetFileAbsolutePathCollectionAsync()
    {
      var filePaths = new StringCollection();
      // Each call writes into its own GUID-named folder, so files from different calls never mix;
      // the folder is not deleted here.
      var tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      Directory.CreateDirectory(tempFolder);
      // ToList takes a copy of the selection before the awaits below.
      foreach (var file in Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.FileLocationPathList.ToList())
      {
        var parts = file.Split('|');
        var relativeUrl = parts[0];
        // GetLeftPart(Authority) keeps only the scheme, host and port of the URL, and the relative
        // path is appended to that.
        var content = await FileOperations.GetFileContentAsync(new Uri(parts[1]).GetLeftPart(UriPartial.Authority) + relativeUrl).ConfigureAwait(false);
        // The local file takes the last path segment of the relative URL, "x.docx" in the example,
        // and WriteAllBytes overwrites any file already there.
        var localPath = Path.Combine(tempFolder, relativeUrl.Split('/').Last());
        File.WriteAllBytes(localPath, content);
        filePaths.Add(localPath);
      }

      return filePaths;
    }

    /// <summary>
    /// Returns true when the container lookup succeeds, and false only when the exception message
    /// names the SharePointLocationInformation type; any other exception is rethrown.
    /// </summary>
    public static async Task<bool> IsLocationStillExistAsync(string absoluteLocationUrl)
    {
      try
      {
        await GetContainerByLocationInformationAsync(new SharePointLocationInformation(absoluteLocationUrl)).ConfigureAwait(false);
        return true;
      }
      catch (Exception e)
      {
        if (e.Message.Contains("Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation")) return false;
        throw;
      }
    }

    private static async Task<IContainerLocation> GetContainerByLocationInformationAsync(ILocationInformation locationInfo)
    {
      var provider = await GlobalDataSourceProvider.SharePointProviderObject().ConfigureAwait(false);
      // The cast throws InvalidCastException if the data source found for the location is not an
      // IContainerLocationProvider.
      var dataSource = (IContainerLocationProvider)provider.GetDataSourceByLocationInformation(locationInfo);
      return await dataSource.GetContainerLocation(locationInfo);
    }
  }
}
