/*
 * Handles clicks on entries in the task pane's location lists (context menu, folder list, pinned,
 * teams and recent) by showing the open-folder control and opening the chosen location in it.
 * Every handler runs the same sequence: make ucOpenFolder visible, reload the quick-access tree
 * and the five lists, refresh the multiple-file upload view, start the panel expansion timer, and
 * finally await OpenContainer. The path and display name passed to OpenContainer come from the
 * DataContext of the clicked element. Two handlers also accept MultipleMailUploadEventArgs, which
 * wrap the original routed event together with the ids of the mails to upload.
 */
using AddinExpress.OL;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TextBlock = System.Windows.Controls.TextBlock;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
	/// <summary>
	///    Add-in Express Form
	/// </summary>
	public partial class CytefenAdxOlForm : AddinExpress.OL.ADXOlForm
	{
		/// <summary>
		/// Opens the location behind a context menu entry. e must be a RoutedEventArgs whose
		/// OriginalSource is a MenuItem, or the casts below throw.
		/// </summary>
		private async void BtnChangeLocation_Click([CanBeNull] object sender, [NotNull] EventArgs e)
		{
			// The width change goes through the form's Invoke so that the hosting task pane is
			// resized on the form's thread before the control is shown.
			Invoke(new Action(() => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));
			mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
			mainWindow.ucOpenFolder.LoadQuickAccessTreeView();
			LoadPinned();
			LoadRecent();
			LoadTeams();
			LoadCompanyLinksData();
			LoadMyLinksData();
			// If the DataContext is not a FolderNameMenu, the as-cast yields null and reading
			// FolderNameDetails throws, so nothing after this line runs.
			var folderName = (((MenuItem)((RoutedEventArgs)e).OriginalSource).DataContext as FolderNameMenu).FolderNameDetails;
			// Passing null refreshes the upload view with no mail selection; only the handlers
			// that unwrap MultipleMailUploadEventArgs pass real ids.
			Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(null);
			mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();
			await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderName.LogLocationPath, folderName.LogLocationName);
		}

		/// <summary>
		/// Opens a folder list entry, either from a plain routed click or from a multi-mail upload
		/// that wraps one.
		/// </summary>
		private async void ListBoxItem_PreviewMouseUp(object sender, EventArgs e)
		{
			Invoke(new Action(() => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));
			mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
			mainWindow.ucOpenFolder.LoadQuickAccessTreeView();
			LoadPinned();
			LoadRecent();
			LoadTeams();
			LoadCompanyLinksData();
			LoadMyLinksData();
			List<string> mailIds = null;
			var eventArgs = e;

			// Unwraps the upload arguments so the switch below reads OriginalSource from the
			// routed event inside, while mailIds is handed to the upload view.
			if (e is MultipleMailUploadEventArgs multipleMailUploadEventArgs)
			{
				mailIds = multipleMailUploadEventArgs.MailIds;
				eventArgs = multipleMailUploadEventArgs.OriginalEventArgs;
			}

			Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(mailIds);
			mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();
			var displayName = string.Empty;
			// Matches on the runtime type name of the clicked element, so a click on an item's
			// text gives "TextBlock" and one on its icon gives "Image". A type not listed,
			// including a subclass with another name, reaches default, which opens nothing even
			// though the lists were already reloaded. All four branches expect a FolderName data
			// context.
			switch (((RoutedEventArgs)eventArgs).OriginalSource.GetType().Name)
			{
				case nameof(TextBlock):
					var folderNamel = (((TextBlock)((RoutedEventArgs)eventArgs).OriginalSource).DataContext as FolderName).FolderNameDetails;
					displayName = folderNamel.LogLocationName;

					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderNamel.LogLocationPath, displayName);
					break;

				case nameof(Grid):
					var folderName = (((Grid)((RoutedEventArgs)eventArgs).OriginalSource).DataContext as FolderName).FolderNameDetails;
					displayName = folderName.LogLocationName;
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderName.LogLocationPath, displayName);

					break;

				case nameof(Border):
					var folderNameD = (((Border)((RoutedEventArgs)eventArgs).OriginalSource).DataContext as FolderName).FolderNameDetails;
					displayName = folderNameD.LogLocationName;

					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderNameD.LogLocationPath, displayName);
					break;

				case nameof(Image):
					var folderNameF = (((Image)((RoutedEventArgs)eventArgs).OriginalSource).DataContext as FolderName).FolderNameDetails;
					displayName = folderNameF.LogLocationName;

					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderNameF.LogLocationPath, displayName);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Opens a pinned entry. Unlike the folder handlers, it leaves the pane width unchanged and
		/// never passes mail ids.
		/// </summary>
		private async void ListBoxItemPinned_PreviewMouseUp(object sender, EventArgs e)
		{
			mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
			mainWindow.ucOpenFolder.LoadQuickAccessTreeView();
			LoadPinned();
			LoadRecent();
			LoadTeams();
			LoadCompanyLinksData();
			LoadMyLinksData();
			Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(null);
			mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();
			var path = string.Empty;
			switch (((RoutedEventArgs)e).OriginalSource.GetType().Name)
			{
				case nameof(TextBlock):
					var objOriginalSourceTxt = (SearchViewModel)((TextBlock)((RoutedEventArgs)e).OriginalSource).DataContext;
					// Replace removes every exact, case-sensitive occurrence of the list view page
					// suffix, so a link ending ".../Docs/Forms/AllItems.aspx" opens as ".../Docs".
					// A link without the suffix is passed unchanged.
					path = objOriginalSourceTxt.LocationLink.Replace("/Forms/AllItems.aspx", string.Empty);
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(path, objOriginalSourceTxt.Title);
					break;

				case nameof(Grid):
					var objOriginalSource = (SearchViewModel)((Grid)((RoutedEventArgs)e).OriginalSource).DataContext;
					path = objOriginalSource.LocationLink.Replace("/Forms/AllItems.aspx", string.Empty);
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(path, objOriginalSource.Title);

					break;

				case nameof(Border):
					var objOriginalSourceBorder = (SearchViewModel)((Border)((RoutedEventArgs)e).OriginalSource).DataContext;
					path = objOriginalSourceBorder.LocationLink.Replace("/Forms/AllItems.aspx", string.Empty);

					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(path, objOriginalSourceBorder.Title);
					break;

				case nameof(Image):
					var objOriginalSourceImg = (SearchViewModel)((Image)((RoutedEventArgs)e).OriginalSource).DataContext;
					path = objOriginalSourceImg.LocationLink.Replace("/Forms/AllItems.aspx", string.Empty);

					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(path, objOriginalSourceImg.Title);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Opens a team's document library. Only a TextBlock source is handled, and there is no
		/// type switch as in the other handlers.
		/// </summary>
		private async void ListBoxItemTms_PreviewMouseUp(object sender, EventArgs e)
		{
			mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
			mainWindow.ucOpenFolder.LoadQuickAccessTreeView();
			LoadPinned();
			LoadRecent();
			LoadTeams();
			LoadCompanyLinksData();
			LoadMyLinksData();
			List<string> mailIds = null;
			var eventArgs = e;

			if (e is MultipleMailUploadEventArgs multipleMailUploadEventArgs)
			{
				mailIds = multipleMailUploadEventArgs.MailIds;
				eventArgs = multipleMailUploadEventArgs.OriginalEventArgs;
			}

			// The team is read before the upload view is refreshed, so a click on any other
			// element type throws before the view changes.
			var team = (Team)((TextBlock)((RoutedEventArgs)eventArgs).OriginalSource).DataContext;

			Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(mailIds);
			mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();

			// The library URL serves as both the path to open and the team location, and
			// isFromTeams marks the call as coming from this list.
			await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(team.LibraryUrl, team.Name, isFromTeams: true,
																			   teamLocationUrl: team.LibraryUrl);
		}

		/// <summary>
		/// Opens the parent location of a recent item rather than the item itself, passing the
		/// item's title as the display name.
		/// </summary>
		private async void ListBoxItemRecent_PreviewMouseUp(object sender, EventArgs e)
		{
			mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
			mainWindow.ucOpenFolder.LoadQuickAccessTreeView();
			LoadPinned();
			LoadRecent();
			LoadTeams();
			LoadCompanyLinksData();
			LoadMyLinksData();
			Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(null);
			mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();
			// Element types other than the four listed reach default and open nothing, as in the
			// other handlers.
			switch (((RoutedEventArgs)e).OriginalSource.GetType().Name)
			{
				case nameof(TextBlock):
					var objOriginalSourceTxt = (SearchViewModel)((TextBlock)((RoutedEventArgs)e).OriginalSource).DataContext;
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(objOriginalSourceTxt.ParentLocationLink, objOriginalSourceTxt.Title);
					break;

				case nameof(Grid):
					var objOriginalSource = (SearchViewModel)((Grid)((RoutedEventArgs)e).OriginalSource).DataContext;
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(objOriginalSource.ParentLocationLink, objOriginalSource.Title);
					break;

				case nameof(Border):
					var objOriginalSourceBorder = (SearchViewModel)((Border)((RoutedEventArgs)e).OriginalSource).DataContext;
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(objOriginalSourceBorder.ParentLocationLink, objOriginalSourceBorder.Title);
					break;

				case nameof(Image):
					var objOriginalSourceImg = (SearchViewModel)((Image)((RoutedEventArgs)e).OriginalSource).DataContext;
					await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(objOriginalSourceImg.ParentLocationLink, objOriginalSourceImg.Title);
					break;

				default:
					break;
			}
		}
	}
}
