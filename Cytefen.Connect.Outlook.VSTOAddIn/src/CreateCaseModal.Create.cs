/*
 * Drives the case-creation dialog shown over an Outlook mail. It validates the form, creates a
 * case list item, finds or creates its folder, uploads the selected mail there and builds the case
 * folder link. It also keeps people-picker selections in sync and reloads the form's fields when
 * another view is chosen. Work continues on background threads after `ConfigureAwait(false)`, so
 * every touch of controls or bound collections goes through the `Dispatcher`. The loader is shown
 * before the slow work and hidden in a `finally`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel.Common;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Common.Templates;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using Telerik.Windows.Controls;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
	public partial class CreateCaseModal : UserControl, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Returns (case number, folder URL) on success. It returns (empty, "Empty Field") when
		/// validation fails. It returns two empty strings when an exception was caught or when no
		/// case folder container was found.
		/// </summary>
		internal async Task<ValueTuple<string, string>> btnCreate_Click(object sender, RoutedEventArgs e)
		{
			CreateCaseModal.LoggerNew.LogInformation("Entered in {Method}", new object[]
			{
				CreateCaseModal.LoggerNew.GetCallingMemberDetailsWithFilePath("btnCreate_Click", 208, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\WPFUserControls\\CreateCaseModal.xaml.cs")
			});
			// The `finally` hides the loader on every path, including the early validation return
			// where the loader was never shown.
			try
			{
				try
				{
					CreateCaseModal.LoggerNew.LogVerbose("[CreateCaseModal][btnCreate_Click] checking for empty required field", Array.Empty<object>());
					// This query is deferred and is only evaluated by `Count` below. A field whose
					// value still equals the `TypeHere` placeholder counts as empty.
					IEnumerable<IFieldObject> source = from mo in this.ObjCaseViewModel.CaseObjects
					where mo.Name != this._contactPersonFieldName && mo.Name != this._contactPersonCompanyFieldName && mo.Required && (string.IsNullOrEmpty(mo.Value) || mo.Value == CytefenResource.TypeHere)
					select mo;
					// Contact fields are checked separately because they are filled through
					// `SelectedContacts`, not `Value`. The cast assumes each of them implements
					// `IContactSearchObject`. A cast failure lands in the `catch` and shows the
					// generic error.
					List<IFieldObject> list = (from mo in this.ObjCaseViewModel.CaseObjects
					where (mo.Name == this._contactPersonFieldName || mo.Name == this._contactPersonCompanyFieldName) && mo.Required
					select mo).ToList<IFieldObject>();
					bool emptyContactField = false;
					foreach (IFieldObject iFieldObject in list)
					{
						if (((IContactSearchObject)iFieldObject).SelectedContacts.Count == 0)
						{
							emptyContactField = true;
						}
					}
					// A required lookup left on the `SelectChoice` prompt also fails validation,
					// reusing the same flag.
					foreach (IFieldObject iFieldObject2 in (from mo in this.ObjCaseViewModel.CaseObjects
					where mo.Type == "Lookup" && mo.Required
					select mo).ToList<IFieldObject>())
					{
						if (((LookupObject)iFieldObject2).Value == CytefenResource.SelectChoice)
						{
							emptyContactField = true;
						}
					}
					// Any single failure blocks creation. The user sees one generic form-error
					// popup, not a per-field message.
					if (source.Count<IFieldObject>() > 0 || emptyContactField)
					{
						base.Dispatcher.Invoke(delegate()
						{
							ModalPopUpHelper.ShowMessage(CytefenResource.CaseFormError, CytefenResource.CaseErrorPopup, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
						});
						return new ValueTuple<string, string>(string.Empty, "Empty Field");
					}
					else
					{
						this.ShowLoader();
						Dictionary<string, object> caseValueDictionary = this.GetFiledValues();
						IView contentTypeId = this.ComboBoxView?.SelectedItem as IView;
						if (contentTypeId != null)
						{
							// `Dictionary.Add` throws if the key exists, so `GetFiledValues` must
							// not already supply a `ContentTypeId` entry.
							caseValueDictionary.Add("ContentTypeId", contentTypeId.Id);
						}
						CreateCaseModal.LoggerNew.LogVerbose("[CreateCaseModal][btnCreate_Click] creating case item", Array.Empty<object>());
						// The case item and folder are awaited back on the UI thread, because the
						// mail upload below uses Outlook's object model. After the upload's
						// ConfigureAwait(false), UI work goes through the Dispatcher.
						IContainerLocationItem newCaseItem = await CaseController.CreateCaseItemAsync(this.CaseListContainer, this.CaseListDataSource, caseValueDictionary);
						// The folder is resolved from the bucket's file container and `PollCase`
						// setting plus the new item. A null result skips both the upload and the
						// link building.
						ILocationInformation folderContainer = await CaseController.GetCaseFolderContainerAsync(this.SelectedCaseBucket.FileContainer, this.SelectedCaseBucket.CaseContainer.PollCase, newCaseItem, this.CaseListDataSource);
						if (folderContainer != null)
						{
							// Any path-too-long results from the upload are reported to the user
							// but do not stop case creation.
							EmailController.ShowPathUrlTooLongMessageIfAny(await CaseController.UploadMailToCaseFolderAsync(folderContainer, this.SelectedCaseBucket, newCaseItem).ConfigureAwait(false));
						}
						string caseValueField = this.SelectedCaseBucket?.CaseContainer?.CaseValueField;
						// The case number is read from the field named by the bucket's
						// `CaseValueField` on the created item.
						object caseNumber = await newCaseItem.FieldValues[caseValueField].GetValue().ConfigureAwait(false);
						if (folderContainer != null)
						{
							string caseFolderBaseUrl = CytefenConnectSettings.Instance.CaseNavigateUrl;
							// The site URL comes from the bucket's `LocationUrl` element, resolved
							// through the data source provider to a SharePoint container location.
							string str = this.SelectedCaseBucket?.CaseContainer?.Location.Element((XName)"LocationUrl")?.Value;
							SharePointLocationInformation sharePointLocationInformation = new SharePointLocationInformation(str);
							IContainerLocation containerLocation = await this._dataSourceProvider.GetDataSourceByLocationInformation(sharePointLocationInformation).GetContainerLocation(sharePointLocationInformation);
							SharePointLocationInformation sharePointLocationInformation2 = containerLocation.LocationInformation as SharePointLocationInformation;
							// The placeholders are filled in this order. For example, a template
							// `A{sitecollection_customer_specific_value}B{caseno}` with site URL
							// `S` and case number `42` becomes `ASB42`.
							caseFolderBaseUrl = caseFolderBaseUrl.Replace("{sitecollection_customer_specific_value}", sharePointLocationInformation2.SiteUrl);
							caseFolderBaseUrl = caseFolderBaseUrl.Replace("{caseno}", caseNumber.ToString());
							// The URL is stored on the view model as well as returned.
							this.ObjCaseViewModel.CaseFolderUrl = caseFolderBaseUrl;
							return new ValueTuple<string, string>(caseNumber.ToString(), caseFolderBaseUrl);
						}
					}
				}
				catch (Exception ex)
				{
					// Any failure after validation, such as item creation, upload or URL
					// resolution, ends here. The method then falls through to return two empty
					// strings.
					CreateCaseModal._logger.LogError(ex, "Something went wrong in {methodName}", new object[]
					{
						"SaveCase_Click"
					});
					base.Dispatcher.Invoke(delegate()
					{
						ModalPopUpHelper.ShowMessage(CytefenResource.CreateCaseErrorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
					});
				}
			}
			finally
			{
				base.Dispatcher.Invoke(delegate()
				{
					this.HideLoader();
				});
			}
			// This exit log is only reached on the fall-through paths; the early returns above
			// skip it.
			CreateCaseModal.LoggerNew.LogInformation("Exited {Method}", new object[]
			{
				CreateCaseModal.LoggerNew.GetCallingMemberDetailsWithFilePath("btnCreate_Click", 336, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\WPFUserControls\\CreateCaseModal.xaml.cs")
			});
			return new ValueTuple<string, string>(string.Empty, string.Empty);
		}

		/// <summary>
		/// The removal targets the picker object carried in the event args, not the
		/// `peoplePickerObject` parameter.
		/// </summary>
		private async void PeoplePicker_OnUserDeleted(IPeoplePickerObject peoplePickerObject, DeleteButton sender, UserDeleteEventArgs e)
		{
			try
			{
				IPeoplePickerObject peoplePickerObject2 = e.PeoplePickerObject;
				IUser user = e.User;
				// `SelectedUsers` is changed on the UI thread because it is bound to the picker's
				// display.
				this.Dispatcher.Invoke(delegate()
				{
					if (peoplePickerObject2.SelectedUsers.Contains(user))
					{
						peoplePickerObject2.SelectedUsers.Remove(user);
					}
				});
			}
			catch (Exception exception)
			{
				CreateCaseModal._logger.LogError(exception.ToString(), new object[]
				{
					"Something went wrong in {methodName}",
					LoggerHelpSingleton.Instance.GetCallingMemberDetails("PeoplePicker_OnUserDeleted", 2104)
				});
			}
		}

		/// <summary>
		/// Turns a chosen suggestion into a selected user and empties the suggestion list.
		/// </summary>
		private async void PeoplePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				RadAutoCompleteBox radAutobox = (RadAutoCompleteBox)sender;
				PeoplePickerTemplate peoplePicker = radAutobox.DataContext as PeoplePickerTemplate;
				IPeoplePickerObject peoplePickerObject = peoplePicker.PeoplePickerObject;
				IList addedItems = e.AddedItems;
				// Only a selection that adds exactly one item is acted on. Other changes are just
				// marked handled.
				if (addedItems != null && addedItems.Count == 1)
				{
					IUserSuggestion suggestion = e.AddedItems[0] as IUserSuggestion;
					// The "no results" entry is a placeholder suggestion. Choosing it clears the
					// list and returns before `e.Handled` is set.
					if (suggestion.Name == CytefenResource.NoResultsFound)
					{
						this.Dispatcher.Invoke(delegate()
						{
							peoplePickerObject.UserSuggestions.Clear();
						});
						return;
					}
					User user = new User
					{
						Name = suggestion.Name,
						Email = suggestion.Email,
						UserItem = suggestion.UserItem
					};
					if (user != null)
					{
						this.Dispatcher.Invoke(delegate()
						{
							// Multi-select pickers skip a user whose email is already selected.
							// Single-select pickers replace the current user.
							if (peoplePickerObject.AllowMultiple)
							{
								if (!peoplePickerObject.SelectedUsers.Any((IUser u) => u.Email == user.Email))
								{
									peoplePickerObject.SelectedUsers.Add(user);
								}
							}
							else
							{
								peoplePickerObject.SelectedUsers.Clear();
								peoplePickerObject.SelectedUsers.Add(user);
							}
							peoplePickerObject.UserSuggestions.Clear();
							// Clearing the selected item leaves the box empty for the next pick.
							radAutobox.SelectedItem = null;
						});
					}
				}
				e.Handled = true;
			}
			catch (Exception exception)
			{
				CreateCaseModal._logger.LogError(exception.ToString(), new object[]
				{
					"Something went wrong in {methodName}",
					LoggerHelpSingleton.Instance.GetCallingMemberDetails("PeoplePicker_SelectionChanged", 1940)
				});
			}
		}

		private async void comboBoxView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				try
				{
					// Fields of the previous view are removed before the new view's fields load,
					// so none of them linger if loading fails.
					this.ObjCaseViewModel.CaseObjects?.Clear();
					CreateCaseModal.LoggerNew.LogInformation("Entered in {Method}", new object[]
					{
						CreateCaseModal.LoggerNew.GetCallingMemberDetailsWithFilePath("comboBoxView_SelectionChanged", 2134, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\WPFUserControls\\CreateCaseModal.xaml.cs")
					});
					this.ShowLoader();
					object item = (sender as ComboBox)?.SelectedItem;
					if (item != null)
					{
						IView tmpCaseView = item as IView;
						// A selection that is not a view hides the field grid instead of loading
						// fields.
						if (tmpCaseView == null)
						{
							this.Dispatcher.Invoke(delegate()
							{
								this.ItemGridPanel.Visibility = Visibility.Collapsed;
							});
						}
						else
						{
							// Default values are built from the first item in the active
							// explorer's selection, taken as a mail item. Outlook selection
							// indexes start at 1.
							DefaultValuesContext defaultValuesContext = await CreateCaseModal.GetDefaultValuesContext(Globals.ThisAddIn.Application.ActiveExplorer().Selection[1] as MailItem).ConfigureAwait(false);
							Dictionary<string, object> defaultValuesDictionary = await DefaultValuesController.GetDefaultValuesAsync(defaultValuesContext).ConfigureAwait(false);
							// `LoadCaseObjects` runs on the UI thread, and the task it returns is
							// awaited so the loader stays until the fields are in place.
							await this.Dispatcher.Invoke<Task>(delegate()
							{
								return this.LoadCaseObjects(defaultValuesDictionary);
							});
						}
					}
				}
				catch (Exception ex)
				{
					CreateCaseModal.LoggerNew.LogError(ex, "Something went wrong in {MethodName}", new object[]
					{
						CreateCaseModal.LoggerNew.GetCallingMemberDetails("comboBoxView_SelectionChanged", 2185)
					});
				}
			}
			finally
			{
				// The loader is hidden whether loading succeeded, failed or was skipped.
				this.HideLoader();
			}
			CreateCaseModal.LoggerNew.LogInformation("Exited {Method}", new object[]
			{
				CreateCaseModal.LoggerNew.GetCallingMemberDetailsWithFilePath("comboBoxView_SelectionChanged", 2193, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\WPFUserControls\\CreateCaseModal.xaml.cs")
			});
		}
	}
}
