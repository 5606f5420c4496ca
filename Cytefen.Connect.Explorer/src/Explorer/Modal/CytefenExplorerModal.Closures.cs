/*
 * Holds the state and callbacks that the explorer modal's handlers capture. They cover
 * search-result visibility, paging, refiner lookup, folder creation, file deletion, rename,
 * reading files for upload, and a timed clear of drag-drop downloads. Each closure reaches the
 * owning modal through `owner` or `searchView.ui` and changes its controls and form state
 * directly. The create, delete and rename handlers show the loader through the dispatcher and then
 * await a remote call with ConfigureAwait(false). Because the code after that await may not run on
 * the UI thread, error popups and reloads are sent back through `Dispatcher.Invoke`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.ServiceModel.Emails;
using Microsoft.Extensions.Logging;
using CreateFolderPopUpUserControl = Cytefen.Connect.WpfControls.ModalPopUpUserControl.CreateFolderPopUpUserControl;
using DialogModel = Cytefen.Connect.ViewModel.DialogModel;
using RenameFile = Cytefen.Connect.WpfControls.ModalPopUpUserControl.RenameFile;

namespace Cytefen.Connect.Explorer.Modal
{
	public partial class CytefenExplorerModal : UserControl
	{
		private sealed partial class SearchViewClosure
		{
			/// <summary>
			/// Hides the results grid. The "no items" text appears only when a search value exists,
			/// so with no search term nothing is shown. The refiner panel stays visible while
			/// refiners are selected, so the user can still change filters after an empty result.
			/// </summary>
			internal void ShowEmptyResults()
			{
				ui.grdScrollSearchResults.Visibility = Visibility.Hidden;
				if (ui._formStateHandler.Current.SearchValue != null)
				{
					ui.txtBlockNoItem.Visibility = Visibility.Visible;
				}
				else
				{
					ui.txtBlockNoItem.Visibility = Visibility.Hidden;
				}
				// A null RefinerSelection makes the lifted comparison false, so the panel is
				// hidden rather than an exception being thrown.
				if (ui._formStateHandler.Current.RefinerSelection?.Items.Count > 0)
				{
					ui.StackSearchRefiner.Visibility = Visibility.Visible;
				}
				else
				{
					ui.StackSearchRefiner.Visibility = Visibility.Hidden;
				}
				ui.StackLocation.Visibility = Visibility.Hidden;
			}

			internal void ShowResults()
			{
				ui.grdScrollSearchResults.Visibility = Visibility.Visible;
				ui.txtBlockNoItem.Visibility = Visibility.Hidden;
			}

			/// <summary>
			/// Applies the same visibility rules as ShowEmptyResults, for use after a refresh.
			/// </summary>
			internal void ShowEmptyResultsAfterRefresh()
			{
				ui.grdScrollSearchResults.Visibility = Visibility.Hidden;
				if (ui._formStateHandler.Current.SearchValue != null)
				{
					ui.txtBlockNoItem.Visibility = Visibility.Visible;
				}
				else
				{
					ui.txtBlockNoItem.Visibility = Visibility.Hidden;
				}
				if (ui._formStateHandler.Current.RefinerSelection?.Items.Count > 0)
				{
					ui.StackSearchRefiner.Visibility = Visibility.Visible;
				}
				else
				{
					ui.StackSearchRefiner.Visibility = Visibility.Hidden;
				}
				ui.StackLocation.Visibility = Visibility.Hidden;
			}

			/// <summary>
			/// Unlike ShowResults, this also makes the Telerik grid visible.
			/// </summary>
			internal void ShowResultsGrid()
			{
				ui.grdScrollSearchResults.Visibility = Visibility.Visible;
				ui.txtBlockNoItem.Visibility = Visibility.Hidden;
				ui.TelerikSearchGrid.Visibility = Visibility.Visible;
			}

			internal void RestoreSearchText()
			{
				// The search box is refilled from form state only when fromBackButton is set.
				if (fromBackButton)
				{
					ui.SearchTermTextBox.Text = ui._formStateHandler.Current.SearchValue;
				}
			}
		}

		private sealed class NextPageClosure
		{
			public Stopwatch watch;

			public IView view;

			public SearchViewClosure searchView;

			/// <summary>
			/// Returns without showing the loader when the page has no GetNextPage delegate.
			/// Otherwise it fetches the next page, and the new source holds only that page's items
			/// before it is handed to SetGridDataAsync. If any await throws, HideLocalLoader is not
			/// reached.
			/// </summary>
			internal async Task LoadNextPageAsync()
			{
				if (searchView.ui._currentSearchPage.GetNextPage == null)
				{
					return;
				}
				searchView.ui.ShowLocalLoader();
				watch = Stopwatch.StartNew();
				IPagedSearchResult pagedSearchResult = await searchView.ui._currentSearchPage.GetNextPage();
				// Replacing the current page is what makes the next call fetch the page after this
				// one.
				searchView.ui._currentSearchPage = pagedSearchResult;
				DynamicListSource dynamicListSource = new DynamicListSource(view, null);
				await dynamicListSource.AddItemsAsync(searchView.ui._currentSearchPage.Items);
				await searchView.ui.SetGridDataAsync(dynamicListSource);
				searchView.ui.HideLocalLoader();
			}
		}

		private sealed class RefinerMatchClosure
		{
			public IRefinerEntry refiner;

			internal bool MatchesRefiner(KeyValuePair<string, List<IRefinerValue>> x)
			{
				// Uses exact, case-sensitive string equality between the dictionary key and the
				// refiner name.
				return x.Key == refiner.Name;
			}
		}

		private sealed class CreateFolderClosure
		{
			public ModalDialog dialog;

			public string parentFolderUrl;

			public CytefenExplorerModal owner;

			/// <summary>
			/// Holds the ShowLoader delegate, created on first use and reused on later
			/// confirmations.
			/// </summary>
			public Action showLoaderAction;

			/// <summary>
			/// Exceptions from anywhere in the body, including a parameter that is not a
			/// DialogModel holding this user control, are logged rather than escaping the async
			/// void method. The dialog is closed first. If the parent URL or the folder name is
			/// empty, nothing else happens.
			/// </summary>
			internal async void OnCreateFolderConfirmed(object parameter)
			{
				try
				{
					string FolderName = ((parameter as DialogModel).UserControl as CreateFolderPopUpUserControl).FolderName;
					if (dialog != null)
					{
						dialog.Close();
					}
					if (!string.IsNullOrEmpty(parentFolderUrl) && !string.IsNullOrEmpty(FolderName))
					{
						CreateFolderResultClosure resultClosure = new CreateFolderResultClosure { createFolder = this };
						owner.Dispatcher.Invoke(showLoaderAction ?? (showLoaderAction = ShowLoader));
						// ConfigureAwait(false) means the lines after this may run off the UI
						// thread, which is why the error popup goes through Dispatcher.Invoke.
						resultClosure.result = await new FolderOperations().CreateFolder(parentFolderUrl, FolderName).ConfigureAwait(continueOnCapturedContext: false);
						if (!resultClosure.result.IsSuccess)
						{
							owner.Dispatcher.Invoke(resultClosure.ShowCreateFolderError);
						}
						else
						{
							if (resultClosure.result.ContainerLocation != null)
							{
								// The new container location is stored before the reload, so the
								// reload, which requests the container, uses it.
								owner._formStateHandler.Current.ContainerLocation = resultClosure.result.ContainerLocation;
							}
							await owner.ReloadOpenFolderItems(getContainer: true);
						}
					}
				}
				catch (Exception exception)
				{
					CytefenExplorerModal._loggerOld.LogError(exception, "Something went wrong");
				}
			}

			internal void ShowLoader()
			{
				owner.ShowLoader();
			}

			internal void OnCreateFolderCancelled(object paramter)
			{
				if (dialog != null)
				{
					dialog.Close();
				}
			}
		}

		private sealed class CreateFolderResultClosure
		{
			public (bool IsSuccess, string ErrorMessage, IContainerLocation ContainerLocation) result;

			public CreateFolderClosure createFolder;

			internal void ShowCreateFolderError()
			{
				// The loader is hidden before the error popup is shown.
				createFolder.owner.HideLoader();
				ModalPopUpHelper.ShowMessage(result.ErrorMessage, "Error", System.Windows.Application.Current.MainWindow);
			}
		}

		private sealed class DeleteFileClosure
		{
			public ModalDialog dialog;

			public CytefenExplorerModal owner;

			public string fileAbsoluteUrl;

			public Action showLoaderAction;

			/// <summary>
			/// The folder is reloaded whether or not the delete succeeded. A false result only adds
			/// the error popup before that reload.
			/// </summary>
			internal async void OnDeleteConfirmed(object paramter)
			{
				if (dialog != null)
				{
					dialog.Close();
				}
				owner.Dispatcher.Invoke(showLoaderAction ?? (showLoaderAction = ShowLoader));
				if (!(await FileOperations.DeleteSingleFileBasedOnUrl(fileAbsoluteUrl).ConfigureAwait(continueOnCapturedContext: false)))
				{
					owner.Dispatcher.Invoke(delegate
					{
						ModalPopUpHelper.ShowMessage(global::Cytefen.Connect.Resources.Resources.CytefenResource.DeleteFileErrorMessage, global::Cytefen.Connect.Resources.Resources.CytefenResource.Error, System.Windows.Application.Current.MainWindow);
					});
				}
				await owner.ReloadOpenFolderItems();
			}

			internal void ShowLoader()
			{
				owner.ShowLoader();
			}
		}

		private sealed class RenameItemClosure
		{
			public ModalDialog dialog;

			public string fileName;

			public CytefenExplorerModal owner;

			public string fileWebUrl;

			public string currentFolderUrLfull;

			public string currentFolderUrl;

			public Action showLoaderAction;

			/// <summary>
			/// The new name is NewName plus FileExtension, for example "Report" + ".docx" gives
			/// "Report.docx". An empty extension makes the item count as a folder.
			/// </summary>
			internal async void OnRenameConfirmed(object parameter)
			{
				RenameFile renameFile = (parameter as DialogModel).UserControl as RenameFile;
				string newFileName = renameFile.NewName + renameFile.FileExtension;
				if (dialog != null)
				{
					dialog.Close();
				}
				// A case-only change counts as unchanged. For example, "report.DOCX" against
				// "Report.docx" closes the dialog and does nothing else.
				if (!string.Equals(newFileName, fileName, StringComparison.OrdinalIgnoreCase))
				{
					RenameResultClosure resultClosure = new RenameResultClosure { rename = this };
					owner.Dispatcher.Invoke(showLoaderAction ?? (showLoaderAction = ShowLoader));
					if (string.IsNullOrEmpty(renameFile.FileExtension))
					{
						resultClosure.locationType = SharePointLocationType.Folder;
						resultClosure.result = await FolderOperations.RenameFolder(fileWebUrl, currentFolderUrLfull, currentFolderUrl, fileName, newFileName).ConfigureAwait(continueOnCapturedContext: false);
					}
					else
					{
						resultClosure.locationType = SharePointLocationType.File;
						resultClosure.result = await FileOperations.RenameFile(fileWebUrl, currentFolderUrLfull, currentFolderUrl, fileName, newFileName).ConfigureAwait(continueOnCapturedContext: false);
					}
					if (resultClosure.result.isSuccess)
					{
						// Runs the reload on the UI thread and awaits the Task it returns, so this
						// handler finishes only after the reload.
						await owner.Dispatcher.Invoke<Task>(resultClosure.ReloadAfterRenameAsync);
					}
					else
					{
						owner.Dispatcher.Invoke(resultClosure.ShowRenameError);
					}
				}
			}

			internal void ShowLoader()
			{
				owner.ShowLoader();
			}

			internal void OnRenameCancelled(object paramter)
			{
				if (dialog != null)
				{
					dialog.Close();
				}
			}
		}

		private sealed class RenameResultClosure
		{
			/// <summary>
			/// Tells the reload whether a folder or a file was renamed.
			/// </summary>
			public SharePointLocationType locationType;

			public (bool isSuccess, string ErrorMessage) result;

			public RenameItemClosure rename;

			internal async Task ReloadAfterRenameAsync()
			{
				// The loader is hidden before the reload starts, not after it.
				rename.owner.HideLoader();
				await rename.owner.ReloadOpenFolderItems(locationType);
			}

			internal void ShowRenameError()
			{
				rename.owner.HideLoader();
				ModalPopUpHelper.ShowMessage(result.ErrorMessage, Cytefen.Connect.Resources.Resources.CytefenResource.Error, System.Windows.Application.Current.MainWindow);
			}
		}

		private sealed class ReadUploadFileClosure
		{
			public IUploadFile selectedItem;

			public byte[] fileContent;

			internal void ReadFileContent()
			{
				// Reads the whole file into memory. File.ReadAllBytes throws if the path is
				// missing or unreadable.
				fileContent = File.ReadAllBytes(selectedItem.Filepath);
			}
		}

		private sealed class ReadFileClosure
		{
			public string file;

			public byte[] fileContent;

			internal void ReadFileContent()
			{
				fileContent = File.ReadAllBytes(file);
			}
		}

		private sealed class UploadStatusMatchClosure
		{
			public IUploadStatus item;

			internal bool MatchesFilePath(IUploadFile x)
			{
				// Pairs an upload file with its status by exact, case-sensitive path match.
				return x.Filepath == item.FilePath;
			}
		}

		private sealed class ClearDragDropClosure
		{
			public CytefenExplorerModal owner;

			public Timer timer;

			/// <summary>
			/// Clears the drag-drop download list, then disposes the timer so it raises no further
			/// Elapsed events. Exceptions are swallowed, so a failed clear goes unreported.
			/// </summary>
			internal async void OnTimerElapsed(object senderObject, ElapsedEventArgs e)
			{
				try
				{
					owner.DownloadTaskDragDrop.Clear();
					timer.Dispose();
				}
				catch (Exception)
				{
				}
			}
		}

		private sealed partial class PinnedFolderClosure
		{
			public ModalDialog dialog;

			public CytefenExplorerModal owner;

			public PinnedFolderData folderData;

			public bool isNew;

			public Action action;

			public Action cachedAction;
		}
	}
}
