/*
 * Handles navigation events from the add-in's main window by finding a location URL and title from
 * the clicked element and passing them to OpenContainer on the open-folder control. Each handler
 * reads the routed event's OriginalSource and walks its DataContext to a logged email, a my-link,
 * a company link or a pinned folder model. The three nav handlers first show the open-folder view
 * and reload quick access, pinned, recent, teams, company-links and my-links data before opening.
 * The nav-button and shortcut handlers open directly, adjust panel visibility and hide the loader.
 * Failures surface through a notification grid, a modal pop-up or a prompt to delete a pinned
 * folder.
 */
using AddinExpress.OL;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Exception = System.Exception;
using Path = System.Windows.Shapes.Path;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Contains logic for Addin form which is shown in outlook.
    /// </summary>
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        /// <summary>
        /// Opens the location where a logged email was filed. The event must be routed args whose
        /// OriginalSource is a MenuItem bound to LoggedEmailDetails; any other shape throws an
        /// InvalidCastException here.
        /// </summary>
        private async void MainWindow_UcAllCompaniesCorrespondenceEventFired(object sender, EventArgs e)
        {
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            var menuItem = (MenuItem)((RoutedEventArgs)e).OriginalSource;
            var logEmailDetails = (LoggedEmailDetails)menuItem.DataContext;

            mainWindow.ucOpenFolder.LoadQuickAccessTreeView();

            // These loads are awaited one after another, so pinned, recent and teams data are in
            // place before the container opens at the end.
            await LoadPinned();
            await LoadRecent();
            await LoadTeams();
            LoadCompanyLinksData();
            LoadMyLinksData();
            Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView();
            this.mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(fileCountForUpload: 5);

            // The location and its display name both come from the LoggedEmailViewModel behind the
            // menu item's data. The trailing true is passed by all three nav handlers, but not by
            // the click handlers further down.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(((LoggedEmailViewModel)logEmailDetails.LoggedEmailViewModel).EmailDataContainer.Location, ((LoggedEmailViewModel)logEmailDetails.LoggedEmailViewModel).LogLocationName, null, true);
        }


        /// <summary>
        /// Opens a favorite whose URL arrives in OpenNavButtonArgs; a different args type fails the
        /// cast at the LocationLink read.
        /// </summary>
        private async void MainWindow_UcOpenFolderFavoriteOpenNav(object sender, EventArgs e)
        {
            this.mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView();
            this.mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(fileCountForUpload: 5);
            var locationLink = ((OpenNavButtonArgs)e).LocationLink;

            // Strips the default list view page so a view URL becomes the library URL. For
            // example, ".../Shared Documents/Forms/AllItems.aspx" becomes ".../Shared Documents".
            // The match is case-sensitive and removes every occurrence.
            locationLink = locationLink.Replace("/Forms/AllItems.aspx", string.Empty);

            this.mainWindow.ucOpenFolder.LoadQuickAccessTreeView();

            await LoadPinned();
            await LoadRecent();
            await LoadTeams();
            LoadCompanyLinksData();
            LoadMyLinksData();

            // The literal "fromnav" is passed where the other handlers pass a title.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationLink, "fromnav", null, true);

        }

        /// <summary>
        /// Opens a my-link. The args may be a MultipleMailUploadEventArgs that wraps the original
        /// routed args together with the selected mail ids.
        /// </summary>
        private async void MainWindow_LinksOpenNav(object sender, EventArgs e)
        {
            try
            {
                this.mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
                this.mainWindow.ucOpenFolder.LoadQuickAccessTreeView();

                // These loads are started without being awaited, so they keep running while the
                // link is resolved and opened below.
                LoadPinned();
                LoadRecent();
                LoadTeams();
                LoadCompanyLinksData();
                LoadMyLinksData();

                List<string> mailIds = null;
                EventArgs eventArgs = e;
                // Unwraps the multi-mail args so the routed args underneath can be cast later.
                // Plain args leave mailIds null, and the upload view is refreshed without ids.
                if (e is MultipleMailUploadEventArgs)
                {
                    var multipleEvt = e as MultipleMailUploadEventArgs;
                    mailIds = multipleEvt.MailIds;
                    eventArgs = multipleEvt.OriginalEventArgs;
                }

                Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(mailIds);
                this.mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(fileCountForUpload: 5);

                IMyLink vm = null;

                // The clicked element's DataContext must implement IMyLink. A failed cast lands in
                // the catch block and shows the invalid-link notification.
                vm = (IMyLink)((FrameworkElement)((RoutedEventArgs)eventArgs).OriginalSource).DataContext;

                var favoriteToUpdate = new Favorite(title: vm.Title, icon: vm.Icon, location: vm.Location,
                               settings: vm.Settings, type: vm.Type, list: null, showSites: vm.ShowSitesType);
                // Location is an XElement whose LocationUrl child holds the URL. A missing child
                // gives null, which then goes into the location information.
                var vmlocation = vm.Location.Element("LocationUrl")?.Value;

                var locationInfo = new SharePointLocationInformation(vmlocation);
                var containerLocationProvider = (IContainerLocationProvider)Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInfo);
                // The returned container location is not used. The call acts as a check: if the
                // provider lookup, the cast or this call throws, the link is reported as invalid.
                await containerLocationProvider.GetContainerLocation(locationInfo);

                await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(vmlocation,
                    vm.Title, favoriteToUpdate, true);


            }
            catch (Exception exceptionRemoveShortcut)
            {

                // Invoke runs the notification changes on the form's thread.
                this.Invoke(new Action(() =>
                {
                    this.mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = Visibility.Visible;

                    // Light pink background marks the message as an error.
                    mainWindow.ucOpenFolder.GrdMessageNotification.Background = new SolidColorBrush(Color.FromRgb(255, 192, 203));
                    mainWindow.ucOpenFolder.txtMessageNotification.Text = Resources.Resources.CytefenResource.InvalidLink;
                }));
                OpenFolderStartTimer();

                // ToString logs the exception type, message and stack trace.
                _logger.LogError(exceptionRemoveShortcut.ToString());
            }

        }

        /// <summary>
        /// Opens a company link. The name of the clicked element's runtime type picks the branch.
        /// Each branch finds the ICompanyLink two DataContext levels down: the element's
        /// DataContext is a FrameworkElement whose own DataContext is the link. Other element types
        /// open nothing but still reach the visibility changes and HideLoader.
        /// </summary>
        private async void MainWindow_UcOpenFolderNavButtonProcessClickFired(object sender, EventArgs e)
        {
            string elementName = ((RoutedEventArgs)e).OriginalSource.GetType().Name;


            switch (elementName)
            {
                case "Image":
                    var img = (Image)((RoutedEventArgs)e).OriginalSource;
                    var imageCompanyLink = (img?.DataContext as FrameworkElement)?.DataContext as ICompanyLink;
                    // The favorite copies the link's fields with list set to null and is passed to
                    // OpenContainer with the URL.
                    var imageFavorite = new Favorite(title: imageCompanyLink.Title, icon: imageCompanyLink.Icon, location: imageCompanyLink.Location,
                                        settings: imageCompanyLink.Settings, type: imageCompanyLink.Type, list: null, showSites: imageCompanyLink.ShowSitesType);
                    // Same result as the null-conditional reads in the other branches: with no
                    // LocationUrl child, the URL is null.
                    var xElement = imageCompanyLink.Location.Element("LocationUrl");
                    var locationUrl = xElement == null ? null : xElement.Value;

                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrl,
                        imageCompanyLink.Title, imageFavorite);

                    break;
                case "TextBlock":
                    var txtBlock = (TextBlock)((RoutedEventArgs)e).OriginalSource;
                    var textBlockCompanyLink = (txtBlock?.DataContext as FrameworkElement)?.DataContext as ICompanyLink;
                    var textBlockFavorite = new Favorite(title: textBlockCompanyLink.Title, icon: textBlockCompanyLink.Icon, location: textBlockCompanyLink.Location,
                                        settings: textBlockCompanyLink.Settings, type: textBlockCompanyLink.Type, list: null, showSites: textBlockCompanyLink.ShowSitesType);
                    var locationUrlTxtBlock = textBlockCompanyLink.Location.Element("LocationUrl")?.Value;
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrlTxtBlock,
                        textBlockCompanyLink.Title, textBlockFavorite);

                    break;
                case "Grid":
                    var grd = (Grid)((RoutedEventArgs)e).OriginalSource;
                    var gridCompanyLink = (grd?.DataContext as FrameworkElement)?.DataContext as ICompanyLink;
                    var gridFavorite = new Favorite(title: gridCompanyLink.Title, icon: gridCompanyLink.Icon, location: gridCompanyLink.Location,
                                        settings: gridCompanyLink.Settings, type: gridCompanyLink.Type, list: null, showSites: gridCompanyLink.ShowSitesType);
                    var locationUrlGrd = gridCompanyLink.Location.Element("LocationUrl")?.Value;

                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrlGrd,
                        gridCompanyLink.Title, gridFavorite);

                    break;
                case "Path":
                    var drawingPath = (Path)((RoutedEventArgs)e).OriginalSource;

                    var pathCompanyLink = (drawingPath?.DataContext as FrameworkElement)?.DataContext as ICompanyLink;
                    var pathFavorite = new Favorite(title: pathCompanyLink.Title, icon: pathCompanyLink.Icon, location: pathCompanyLink.Location,
                                        settings: pathCompanyLink.Settings, type: pathCompanyLink.Type, list: null, showSites: pathCompanyLink.ShowSitesType);
                    var locationUrlPath = pathCompanyLink.Location.Element("LocationUrl")?.Value;

                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrlPath,
                        pathCompanyLink.Title, pathFavorite);


                    break;
                case "Border":
                    var brd = (Border)((RoutedEventArgs)e).OriginalSource;
                    var borderCompanyLink = (brd?.DataContext as FrameworkElement)?.DataContext as ICompanyLink;
                    var borderFavorite = new Favorite(title: borderCompanyLink.Title, icon: borderCompanyLink.Icon, location: borderCompanyLink.Location,
                                        settings: borderCompanyLink.Settings, type: borderCompanyLink.Type, list: null, showSites: borderCompanyLink.ShowSitesType);
                    var locationUrlBrd = borderCompanyLink.Location.Element("LocationUrl")?.Value;

                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrlBrd,
                        borderCompanyLink.Title, borderFavorite);
                    break;
            }
            // These lines run after every branch, including when no case matched. They show the
            // search result grid in place of the open-folder part.
            this.mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
            this.mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Opens a pinned or recent folder shortcut. Unlike the nav-button handler, a MenuItem
        /// source is accepted as well.
        /// </summary>
        private async void MainWindow_UcOpenFolderProcessClickShortcutFired(object sender, EventArgs e)
        {
            string elementName = ((RoutedEventArgs)e).OriginalSource.GetType().Name;

            FrameworkElement frameworkElementClicked = null;
            switch (elementName)
            {
                case "Image":
                    frameworkElementClicked = (Image)((RoutedEventArgs)e).OriginalSource;
                    break;
                case "TextBlock":
                    frameworkElementClicked = (TextBlock)((RoutedEventArgs)e).OriginalSource;
                    break;
                case "Grid":
                    frameworkElementClicked = (Grid)((RoutedEventArgs)e).OriginalSource;
                    break;
                case "Path":
                    frameworkElementClicked = (Path)((RoutedEventArgs)e).OriginalSource;
                    break;
                case "Border":
                    frameworkElementClicked = (Border)((RoutedEventArgs)e).OriginalSource;
                    break;
                case "MenuItem":
                    frameworkElementClicked = (MenuItem)((RoutedEventArgs)e).OriginalSource;
                    break;
            }

            // When no listed element type matched, nothing is opened and only the loader is
            // hidden.
            if (frameworkElementClicked != null)
            {
                // The FolderViewModel sits two DataContext levels down, as in the company-link
                // handler. If that level is not a FolderViewModel, the three reads below give
                // null.
                var rootFolderPath = (((FrameworkElement)frameworkElementClicked?.DataContext).DataContext as FolderViewModel)
                    ?.RootFolderPath;
                var locationUrl = (((FrameworkElement)frameworkElementClicked?.DataContext).DataContext as FolderViewModel)
                    ?.PinnedFolderData.Location;
                var locationTitle = (((FrameworkElement)frameworkElementClicked?.DataContext).DataContext as FolderViewModel)
                    ?.PinnedFolderData.FolderName;
                if (locationUrl.StartsWith("/"))
                {
                    locationUrl = rootFolderPath + locationUrl;
                }
                var folderData = ((FrameworkElement)frameworkElementClicked?.DataContext).DataContext as FolderViewModel;

                // ConfigureAwait(true) resumes on the UI thread, so the visibility changes after
                // OpenContainer run on the dispatcher.
                if (await CytefenCommon.IsLocationStillExistAsync(locationUrl).ConfigureAwait(true))
                {
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrl,
                        locationTitle);
                    this.mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
                    this.mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;

                }
                else
                {
                    // A menu showing the Unpin label marks a pinned folder. The unreachable entry
                    // is then offered for deletion and the pinned list reloaded. Any other
                    // unreachable folder only gets an invalid-link error pop-up.
                    if (folderData?.PinnedOrUnpinnedMenu == Resources.Resources.CytefenResource.Unpin)
                    {
                        await this.ConfirmDeleteAndReloadPinnedFoldersAsync(locationUrl).ConfigureAwait(false);
                    }
                    else
                    {
                        this.Invoke(new Action(() =>
                        {
                            // The pop-up is parented to the current Outlook window through its
                            // handle.
                            ModalPopUpHelper.ShowMessage(
                                Resources.Resources.CytefenResource.InvalidLink,
                                Resources.Resources.CytefenResource.Error,
                                Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        }));
                    }
                }

            }

            // The loader is hidden whether the folder opened, was reported missing or no element
            // matched.
            Globals.ThisAddIn.TpControl.HideLoader();
        }
    }
}
