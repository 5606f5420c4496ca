/*
 * Handles clicks from the task pane's folder, link, team, history and quick-access lists by
 * working out a folder URL and title from the clicked element's data and passing them to the
 * open-folder control's OpenContainer. The click handlers read RoutedEventArgs.OriginalSource,
 * choose a case from its runtime type name, and walk one or two DataContext levels down to a
 * FolderViewModel, IMyLink, Team or Location. Three handlers then show the search-result grid,
 * hide the open-folder part and hide the loader. The quick-access path widens the pane on the
 * form's thread, waits for the upload panel to expand, opens the folder and then uploads the given
 * mails.
 */
using AddinExpress.OL;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.ViewModel;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using System.Windows.Shapes;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        /// <summary>
        /// Click handler for a suggested folder. The event args must be RoutedEventArgs or the cast
        /// throws. Only the six listed element types are matched, and only by simple type name, so
        /// a subclass of one of them falls through. In that case nothing opens, but the loader is
        /// still hidden at the end.
        /// </summary>
        private async void SuggestedFolderTeamsImageclk(object sender, EventArgs e)
        {
            var obj = ((RoutedEventArgs)e).OriginalSource;
            FrameworkElement ListBoxItem = null;
            switch (obj.GetType().Name)
            {
                case "Image":
                    ListBoxItem = (Image)((RoutedEventArgs)e).OriginalSource; break;
                case "TextBlock":
                    ListBoxItem = (TextBlock)((RoutedEventArgs)e).OriginalSource; break;
                case "Grid":
                    ListBoxItem = (Grid)((RoutedEventArgs)e).OriginalSource; break;
                // Path resolves to System.Windows.Shapes.Path through the usings.
                case "Path":
                    ListBoxItem = (Path)((RoutedEventArgs)e).OriginalSource; break;
                case "Border":
                    ListBoxItem = (Border)((RoutedEventArgs)e).OriginalSource; break;
                case "MenuItem":
                    ListBoxItem = (MenuItem)((RoutedEventArgs)e).OriginalSource; break;
            }
            if (ListBoxItem != null)
            {
                // The clicked element's DataContext is expected to be another FrameworkElement
                // whose own DataContext is the FolderViewModel. For any other view model the
                // as-cast yields null, and the ?. operator then gives null values.
                var rootFolderPath = (((FrameworkElement)ListBoxItem.DataContext).DataContext as FolderViewModel)?.RootFolderPath;
                var relativeUrl = (((FrameworkElement)ListBoxItem.DataContext).DataContext as FolderViewModel)?.PinnedFolderData.Location;
                var folderName = (((FrameworkElement)ListBoxItem.DataContext).DataContext as FolderViewModel)?.PinnedFolderData.FolderName;

                // A location starting with a slash is relative and is joined to the root folder
                // path. For example, a root of host/sites/a and a location of /Docs/X give
                // host/sites/a/Docs/X. Any other value is passed on unchanged.
                if (relativeUrl.StartsWith("/"))
                {
                    relativeUrl = rootFolderPath + relativeUrl;
                }

                await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(relativeUrl, folderName);
                // These visibility changes happen only after the container has opened. They go
                // through the mainWindow field, while the open call goes through Globals.
                mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            }

            // Reached whether or not an element type matched, so the loader is hidden either way.
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Opens a saved link (IMyLink) clicked in the list. Five element types are matched, and
        /// MenuItem is not among them, unlike the suggested-folder handler.
        /// </summary>
        private async void CytefenAdxOlForm_LoadEvent(object sender, EventArgs e)
        {
            try
            {

                var obj = ((RoutedEventArgs)e).OriginalSource;
                var ParentName = obj.GetType().Name;

                switch (ParentName)
                {
                    case "TextBlock":
                        // Each case builds a Favorite from the link's fields, with null as the
                        // sixth argument. It reads the URL from the LocationUrl child of Location,
                        // and a missing child gives a null URL rather than an exception.
                        var objParent = ((FrameworkElement)((TextBlock)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as IMyLink;
                        var favorite = new Favorite(objParent.Title, objParent.Icon, objParent.Location, objParent.Settings, objParent.Type, null, objParent.ShowSitesType);
                        string url = objParent.Location.Element("LocationUrl")?.Value;
                        await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(url, objParent.Title, favorite);
                        break;
                    case "Grid":
                        var objGrid = ((FrameworkElement)((Grid)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as IMyLink;
                        var gridFavorite = new Favorite(objGrid.Title, objGrid.Icon, objGrid.Location, objGrid.Settings, objGrid.Type, null, objGrid.ShowSitesType);
                        string gridUrl = objGrid.Location.Element("LocationUrl")?.Value;
                        await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(gridUrl, objGrid.Title, gridFavorite);
                        break;
                    case "Path":
                        var pathObj = ((FrameworkElement)((Path)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as IMyLink;
                        var pathFavorite = new Favorite(pathObj.Title, pathObj.Icon, pathObj.Location, pathObj.Settings, pathObj.Type, null, pathObj.ShowSitesType);
                        string pathUrl = pathObj.Location.Element("LocationUrl")?.Value;
                        await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(pathUrl, pathObj.Title, pathFavorite);
                        break;
                    case "Border":
                        var Borderobj = ((FrameworkElement)((Border)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as IMyLink;
                        var borderFavorite = new Favorite(Borderobj.Title, Borderobj.Icon, Borderobj.Location, Borderobj.Settings, Borderobj.Type, null, Borderobj.ShowSitesType);
                        string borderUrl = Borderobj?.Location.Element("LocationUrl")?.Value;
                        await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(borderUrl, Borderobj.Title, borderFavorite);
                        break;
                    case "Image":
                        var imageObj = ((FrameworkElement)((Image)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as IMyLink;
                        var imageFavorite = new Favorite(imageObj.Title, imageObj.Icon, imageObj.Location, imageObj.Settings, imageObj.Type, null, imageObj.ShowSitesType);
                        string imageUrl = imageObj.Location.Element("LocationUrl")?.Value;
                        await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(imageUrl, imageObj.Title, imageFavorite);
                        break;
                }

                // These lines also run when no case matched and nothing was opened.
                mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
                Globals.ThisAddIn.TpControl.HideLoader();
            }
            catch (Exception ex)
            {
                // Any exception from the casts or from OpenContainer is logged as its full text
                // and is not rethrown.
                _logger.LogError(ex.ToString());
            }
            finally
            {
                // The finally block hides the loader on the error path as well. On success it has
                // already been hidden once above.
                Globals.ThisAddIn.TpControl.HideLoader();
            }
        }

        /// <summary>
        /// Opens the document library of a team clicked in the member-teams list. The doubly nested
        /// DataContext must be a Team.
        /// </summary>
        private async void CytefenAdxOlForm_OpenMemberTeamsFolder(object sender, EventArgs e)
        {
            var obj = ((RoutedEventArgs)e).OriginalSource;

            switch (obj.GetType().Name)
            {
                case "Image":
                    var teamGridItem = ((FrameworkElement)((Image)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as Team;
                    var relativeUrl = teamGridItem.LibraryUrl;
                    // A library URL starting with a slash is relative to the team's site, so
                    // WebUrl is put in front. For example, a WebUrl of host/sites/t and a
                    // LibraryUrl of /Shared give host/sites/t/Shared.
                    if (relativeUrl.StartsWith("/"))
                    {
                        relativeUrl = teamGridItem.WebUrl + relativeUrl;
                    }
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(relativeUrl, teamGridItem.Name);
                    break;
                case "TextBlock":
                    var teamTTitleItem = ((FrameworkElement)((TextBlock)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as Team;
                    var teamTRelativeUrl = teamTTitleItem.LibraryUrl;
                    if (teamTRelativeUrl.StartsWith("/"))
                    {
                        teamTRelativeUrl = teamTTitleItem.WebUrl + teamTRelativeUrl;
                    }
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(teamTRelativeUrl, teamTTitleItem.Name);
                    break;
                case "Grid":
                    var teamGrideRecentItem = ((FrameworkElement)((Grid)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as Team;
                    var teamGridRelativeUrl = teamGrideRecentItem.LibraryUrl;
                    if (teamGridRelativeUrl.StartsWith("/"))
                    {
                        teamGridRelativeUrl = teamGrideRecentItem.WebUrl + teamGridRelativeUrl;
                    }
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(teamGridRelativeUrl, teamGrideRecentItem.Name);
                    break;
                case "Path":
                    var pathGridItem = ((FrameworkElement)((Path)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as Team;
                    var pathRelativeUrl = pathGridItem.LibraryUrl;
                    if (pathRelativeUrl.StartsWith("/"))
                    {
                        pathRelativeUrl = pathGridItem.WebUrl + pathRelativeUrl;
                    }
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(pathRelativeUrl, pathGridItem.Name);
                    break;
                case "Border":
                    var teamTitleItem = ((FrameworkElement)((Border)((RoutedEventArgs)e).OriginalSource).DataContext).DataContext as Team;
                    var teamRelativeUrl = teamTitleItem.LibraryUrl;
                    if (teamRelativeUrl.StartsWith("/"))
                    {
                        teamRelativeUrl = teamTitleItem.WebUrl + teamRelativeUrl;
                    }
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(teamRelativeUrl, teamTitleItem.Name);
                    break;
            }

            // Unlike the load handler, this method has no try/finally. These lines and the loader
            // hide therefore run only after OpenContainer returns without throwing, or when no
            // case matched.
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// History menu entries carry a Location directly as the MenuItem's DataContext, one level
        /// deep instead of two. The open-folder control is made visible before the open call, and
        /// the loader is not touched here.
        /// </summary>
        private async void CytefenAdxOlForm_HistoryClickEvent(object sender, EventArgs e)
        {
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            var selectedItem = (Cytefen.Connect.ViewModel.Location)((MenuItem)((RoutedEventArgs)e).OriginalSource).DataContext;
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(selectedItem.Url,  selectedItem.DisplayName);
        }

        private async void OpenFolderLoadEvent(object sender, EventArgs e)
        {
            // The result grid is switched in before the open call, the reverse of the click
            // handlers above, which switch it afterwards.
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;

            // The original source must be a TextBlock whose DataContext is a Location, or the
            // casts throw.
            var selectedItem = (Cytefen.Connect.ViewModel.Location)((TextBlock)((RoutedEventArgs)e).OriginalSource).DataContext;
            Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(null);
            // The expand call is not awaited, so OpenContainer starts while the panel's timer
            // runs. The quick-access method below awaits the same call instead.
            mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(5);

            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(selectedItem.Url, selectedItem.DisplayName);
        }

        /// <summary>
        /// Returns a Task, so a caller can await it and observe its exceptions, unlike the async
        /// void handlers above. The event args must be QuickAccessFolderEventArgs.
        /// </summary>
        private async Task InvokeOpenOutlookFolder(object sender, EventArgs e)
        {
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            // Invoke runs the width change on the form's thread and blocks until it finishes, so
            // the pane is fully widened before the panel expansion starts.
            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
            }));
            // ConfigureAwait(true) keeps everything after this await, including OpenContainer and
            // the upload, on the UI thread.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(15).ConfigureAwait(true);
            var data = (QuickAccessFolderEventArgs)e;
            // FolderUrl is used both as the URL and as the display name passed to OpenContainer.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(data.FolderUrl, data.FolderUrl);
            // The upload of the mail ids carried in the event args starts only after OpenContainer
            // has completed.
            mainWindow.ucOpenFolder.UploadSelectedMailsToParentFolder(data.MailIds);
        }
    }
}
