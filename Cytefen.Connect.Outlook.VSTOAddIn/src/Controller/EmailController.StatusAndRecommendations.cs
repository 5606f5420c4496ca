/*
 * Supports an Outlook add-in that logs emails to SharePoint locations. It looks up SharePoint
 * users through a data provider built fresh for each call, and turns a logged-email record into a
 * status container. It loads metadata for a logged email and its attachments, and after an upload
 * saves contact, company and search records for every uploaded file. It also tags the mail subject
 * with a configured text or a case number, and builds recommendation and folder view items from
 * chains of locations. The one piece of state shared between methods is the company dictionary,
 * which UploadAllDocumentsAsync passes to every CreateCompanyDocumentAsync call for one mail.
 */
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.DataProvider.SharePoint;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.ServiceModel;
using Cytefen.ServiceModel.Emails;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.WpfControls.Recommendations;
using Cytefen.Location;
using Cytefen.Logging.BaseInterfaces;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Cytefen.Connect.Common;
using Cytefen.Connect.WpfControls.Common;
using Location = Cytefen.Connect.ViewModel.Location;
using LocationType = Cytefen.Connect.WpfControls.EditMetadata.Objects.LocationType;
using Tools = Cytefen.Connect.WpfControls.Common.Utility;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller {

	public static partial class EmailController {

		#region Public Methods

		/// <summary>
		///     Fetch all User suggestion for given keyword in people picker control
		/// </summary>
		/// <param name="webUrl">The web URL.</param>
		/// <param name="searchText">The search text.</param>
		/// <param name="userSelectionScope">The user selection scope.</param>
		/// <param name="userSelectionMode">The user selection mode.</param>
		/// <returns>
		/// List of Suggestions
		/// </returns>
		public static async Task<List<IUserSuggestion>> GetUserSuggestionsAsync(string webUrl, string searchText, int userSelectionScope, int userSelectionMode) {
			// Stays null if anything in the lookup throws, so callers must treat null as "no
			// suggestions because of an error", not as an empty result.
			List<IUserSuggestion> userSuggestions = null;
			try {
				SpDataProviderFactory dataProviderFactory = new SpDataProviderFactory(CytefenConnectHttpClientsProvider.Instance);
				var locationParser = dataProviderFactory.GetLocationParser();
				var filterDataProvider = dataProviderFactory.GetDataProvider(locationParser);
				// The selection mode is passed to SearchUsers before the scope, which is the
				// reverse of this method's parameter order.
				userSuggestions = await filterDataProvider.SearchUsers(webUrl, searchText, userSelectionMode, userSelectionScope).ConfigureAwait(false);
			}
			catch (System.Exception ex) {
				Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
			}

			return userSuggestions;
		}
		/// <summary>
		///     Gets the user by login name.
		/// </summary>
		/// <param name="webUrl">The web URL.</param>
		/// <param name="loginName">Name of the login.</param>
		/// <returns></returns>
		public static async Task<IUser> GetUserByLoginNameAsync(string webUrl, string loginName) {
			// Returns null both when the provider finds no user and when the lookup throws; the
			// exception is only logged.
			IUser user = null;
			try {
				SpDataProviderFactory dataProviderFactory = new SpDataProviderFactory(CytefenConnectHttpClientsProvider.Instance);
				var locationParser = dataProviderFactory.GetLocationParser();
				var filterDataProvider = dataProviderFactory.GetDataProvider(locationParser);
				user = await filterDataProvider.GetUserByLoginName(webUrl, loginName).ConfigureAwait(false);
			}
			catch (System.Exception ex) {
				Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
			}

			return user;
		}

		/// <summary>
		///     Processes the email status.
		/// </summary>
		/// <param name="emailDataItem">The email data item.</param>
		/// <param name="emailDataItems">The email data items.</param>
		/// <returns></returns>
		public static EmailStatusDataContainer ProcessEmailStatus(EmailLoggingData emailDataItem, List<EmailLoggingData> emailDataItems = null) {
			var emailStatusData = new EmailStatusData(emailDataItem, emailDataItems);

			// LogLocation is the full path of the logged file, and Location.Url is the site it was
			// logged under.
			var fileName = emailDataItem.LogLocation;
			var parentWebUrl = emailDataItem.Location.Url;
			// The folder is everything before the last '/', so "sites/a/Docs/mail.eml" gives
			// "sites/a/Docs"; LogLocation must contain a '/'.
			var location = fileName.Substring(0, fileName.LastIndexOf('/'));
			var emailStatusContainer = new EmailStatusDataContainer {
				ParentWebUrl = parentWebUrl,
				Location = location,
				EmailStatusData = emailStatusData
			};
			// Parsing ignores case, so "previouslylogged" matches; if the text matches no member,
			// syncStatus keeps the enum's zero value.
			Enum.TryParse(emailDataItem.SyncStatus, true, out EmailStatus syncStatus);
			emailStatusContainer.SyncStatus = syncStatus;
			return emailStatusContainer;
		}

		/// <summary>
		///     Processes the email metadata results asynchronous.
		/// </summary>
		/// <param name="emailStatusContainer">The email status container.</param>
		public static async Task ProcessEmailMetadataResultsAsync(IEmailStatusDataContainer emailStatusContainer) {
			// Starts as plain PreviouslyLogged and is raised to PreviouslyLoggedWithEmptyFields if
			// the email or any accepted attachment has empty required fields.
			var emailStatus = EmailStatus.PreviouslyLogged;
			var containsEmptyRequiredFileds = false;
			var emlFilePath = emailStatusContainer.EmailStatusData.EmailFilelocationPath;

			var metadataResults = new List<IUploadStatus>();

			var attachmentMetaDataTasks = new List<Task<IUploadStatus>>();

			if (emailStatusContainer.EmailStatusData != null) {
				// All attachment metadata requests are started here, before the email's own
				// request is awaited, so they run alongside it.
				foreach (string attachmentUrl in emailStatusContainer.EmailStatusData.AttachmentsUrls) {
					attachmentMetaDataTasks.Add(MetadataController.GetFileDataAsync(attachmentUrl));
				}
			}
			// The email's own metadata goes first in metadataResults, and the accepted attachments
			// follow in AttachmentsUrls order.
			var emailMetaData = await MetadataController.GetFileDataAsync(emlFilePath).ConfigureAwait(false);
			emailMetaData.Attachments = new List<IUploadStatus>();
			// The stored time is converted to local time before CreatedTime is formatted from it,
			// so both show the same local value.
			emailMetaData.CreatedDateTime = emailMetaData.CreatedDateTime.ToLocalTime();
			emailMetaData.CreatedTime = emailMetaData.CreatedDateTime.ToString();
			metadataResults.Add(emailMetaData);
			var emptyRequiredFields = emailMetaData.EmptyRequiredFields;
			if (emptyRequiredFields != null && emptyRequiredFields.Count > 0) {
				containsEmptyRequiredFileds = true;
			}

			var editMetadataAttachments = new List<IEditMetadataAttachment>();
			if (attachmentMetaDataTasks.Count > 0) {
				// If any attachment request throws, the exception surfaces here and the container
				// is left unchanged.
				await Task.WhenAll(attachmentMetaDataTasks);
				foreach (var attachmentMetaDataTask in attachmentMetaDataTasks) {
					var uploadStatus = attachmentMetaDataTask.Result;
					// A null result means nothing was returned for that attachment; it is left out
					// of every list.
					if (uploadStatus == null) {
						continue;
					}

					// Only attachments whose status is Processed or ProcessedWithWarnings are
					// shown, counted for empty fields, or added to the email's attachment list;
					// every other status is dropped.
					if (uploadStatus.Status is BaseTypes.UploadStatus.Processed or BaseTypes.UploadStatus.ProcessedWithWarnings) {
						emailMetaData.Attachments.Add(uploadStatus);
						metadataResults.Add(uploadStatus);
						emptyRequiredFields = attachmentMetaDataTask.Result.EmptyRequiredFields;
						if (emptyRequiredFields != null && emptyRequiredFields.Count > 0) {
							containsEmptyRequiredFileds = true;
						}
						var editMetadataAttachment = new EditMetadataAttachmentViewModel();
						editMetadataAttachment.AttachmentFileName = uploadStatus.FileName;
						editMetadataAttachment.AttachmentSizeValue = Tools.GetAttachmentSize(uploadStatus.FileSize);
						editMetadataAttachment.CreatedDateTime = uploadStatus.CreatedDateTime.ToLocalTime();
						editMetadataAttachment.CreatedTime = Cytefen.Connect.WpfControls.Common.Utility.DateTimeFormat(editMetadataAttachment.CreatedDateTime, CytefenConnectSettings.Instance.TimeFormatSetting, false);


						// The error icon marks only the attachments whose own fields report empty
						// required values.
						editMetadataAttachment.ErrorIconVisibility = HasEmptyRequiredFields(uploadStatus.Fields)
							? Visibility.Visible
							: Visibility.Collapsed;
						var fileName = uploadStatus.FileName;
						// The extension is whatever follows the last '.', so "report.pdf" gives
						// "pdf"; a name with no dot gives the whole name, because LastIndexOf
						// returns -1 and the split index becomes 0.
						var splitIndex = fileName.LastIndexOf('.') + 1;
						var extension = fileName.Substring(splitIndex, fileName.Length - splitIndex);
						editMetadataAttachment.Icon = Tools.GetIconImageSourceForFile(extension);
						editMetadataAttachment.AttachmentObject = uploadStatus;
						editMetadataAttachments.Add(editMetadataAttachment);
					}
				}
			}
			if (containsEmptyRequiredFileds) {
				emailStatus = EmailStatus.PreviouslyLoggedWithEmptyFields;
			}

			// The three outputs are assigned only after every request has finished, so a failure
			// above leaves the container's earlier values in place.
			emailStatusContainer.MetadataResults = metadataResults;
			emailStatusContainer.Attachments = editMetadataAttachments;
			emailStatusContainer.SyncStatus = emailStatus;
		}
		private static async Task CreateCompanyDocumentAsync(IDictionary<int, string> companyDomain, Contact contactResult, IUploadStatus emailUploadResult, MailItem eMail, EmailLoggingData fullMailData) {
			// companyDomain is shared across all uploads of one mail, so each company gets only
			// one company document. The company id must be numeric. A contact with no company
			// mapping gets no company document.
			if (contactResult.CompanyContactMapping.Count > 0 && !companyDomain.ContainsKey(Convert.ToInt32(contactResult.CompanyContactMapping[0].Company.Id)))
			{
				{
					// The key is added before the first await, and each call runs synchronously up
					// to that await. A later upload for the same company in the same loop
					// therefore already sees the key and skips its document.
					companyDomain.Add(Convert.ToInt32(contactResult.CompanyContactMapping[0].Company.Id), contactResult.CompanyContactMapping[0].Company.CompanyName);
					var companyDocument = new CompanyDocument
					{
						ClientId = CytefenConnectContext.Instance.CustomerId,
						PartitionKey = contactResult.CompanyContactMapping.Count > 0 ? contactResult.CompanyContactMapping[0]?.Company.Id : string.Empty,
						CompanyName = contactResult.CompanyContactMapping.Count > 0 ? contactResult.CompanyContactMapping?[0]?.Company.CompanyName : string.Empty,
						RowKey = emailUploadResult.FullUrlToFile,
						DocumentUrl = emailUploadResult.FullUrlToFile,
						ContactId = contactResult.Id,
						ContactName = contactResult.FirstName + " " + contactResult.LastName,
						ConversationId = eMail.ConversationID,
						DocumentDirection = fullMailData.EmailData.EmailDirection.ToString(),
						DocumentType = emailUploadResult.FullUrlToFile.Substring(emailUploadResult.FullUrlToFile.LastIndexOf('.') + 1)
					};
					if (eMail.Attachments != null)
					{
						// HasAttachment is set only when the Attachments collection is available;
						// otherwise it keeps its default.
						companyDocument.HasAttachment = eMail.Attachments.Count > 0;
					}
					companyDocument.SentReceivedDate = string.IsNullOrEmpty(eMail.SentOn.ToString(CultureInfo.InvariantCulture)) ? eMail.ReceivedTime : eMail.SentOn;
					companyDocument.DocumentName = emailUploadResult.FileName;
					companyDocument.WebUrl = emailUploadResult.WebUrl;
					companyDocument.FolderUrl = emailUploadResult.FolderUrl;
					companyDocument.FileItemGuid = emailUploadResult.FileItemGuid;
					await ContactsController.Instance.SaveCompanyDocumentAsync(companyDocument);
				}
			}
		}

		/// <summary>
		/// Returns the save task without awaiting it, so the caller decides when failures surface.
		/// </summary>
		[NotNull]
		private static Task SearchDocumentAsync(Contact contactResult, IUploadStatus emailUploadResult, MailItem eMail, EmailLoggingData fullMailData) {
			// A new GUID row key means every call adds a separate search record. Records for one
			// file share a partition keyed by its URL.
			var rowKey = Guid.NewGuid().ToString();
			var searchDocument = new SearchDocument
			{
				ClientId = CytefenConnectContext.Instance.CustomerId,
				PartitionKey = emailUploadResult.FullUrlToFile,
				DocumentUrl = emailUploadResult.FullUrlToFile,
				RowKey = rowKey,
				ContactId = contactResult.Id,
				ContactName = contactResult.FirstName + " " + contactResult.LastName,
				CompanyId = contactResult.CompanyContactMapping.Count > 0 ? contactResult.CompanyContactMapping?[0]?.Company.Id : string.Empty,
				CompanyName = contactResult.CompanyContactMapping.Count > 0 ? contactResult.CompanyContactMapping?[0]?.Company.CompanyName : string.Empty,
				ConversationId = eMail.ConversationID,
				DocumentDirection = fullMailData.EmailData.EmailDirection.ToString(),
				DocumentType = emailUploadResult.FullUrlToFile.Substring(emailUploadResult.FullUrlToFile.LastIndexOf('.') + 1)
			};
			if (eMail.Attachments != null)
			{
				searchDocument.HasAttachment = eMail.Attachments.Count > 0;
			}
			searchDocument.SentReceivedDate = string.IsNullOrEmpty(eMail.SentOn.ToString(CultureInfo.InvariantCulture)) ? eMail.ReceivedTime : eMail.SentOn;
			searchDocument.DocumentName = emailUploadResult.FileName;
			searchDocument.WebUrl = emailUploadResult.WebUrl;
			searchDocument.FolderUrl = emailUploadResult.FolderUrl;
			searchDocument.FileItemGuid = emailUploadResult.FileItemGuid;
			return ContactsController.Instance.SaveSearchDocumentAsync(searchDocument);
		}
		/// <summary>
		/// For each uploaded file, a contact record, a company record and a search record are saved
		/// concurrently; companyDomain is the one dictionary shared by all of them.
		/// </summary>
		private static async Task UploadAllDocumentsAsync(List<IUploadStatus> uploadResults, Dictionary<int, string> companyDomain, Contact contactResult, MailItem eMail, EmailLoggingData fullMailData) {
			LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
			var saveCompanyDocSP = new List<Task>();
			foreach (var emailUploadResult in uploadResults) {
			   saveCompanyDocSP.Add(CreateContactDocumentAsync(contactResult, emailUploadResult, eMail, fullMailData));
				saveCompanyDocSP.Add(CreateCompanyDocumentAsync(companyDomain, contactResult, emailUploadResult, eMail, fullMailData));			
				saveCompanyDocSP.Add(SearchDocumentAsync(contactResult, emailUploadResult, eMail, fullMailData));

			}
			// WhenAll waits for every save to finish; if any fail, the first exception is rethrown
			// to the caller after all are done.
			await Task.WhenAll(saveCompanyDocSP);
			LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());

		}

		/// <summary>
		///     Updates the email tracking changes asynchronous.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <param name="emailTrackingAttachmentTasks">The email tracking attachment tasks.</param>
		private static async Task UpdateEmailTrackingChangesAsync(string filePath, List<Task> emailTrackingAttachmentTasks) {
			LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
			try {
				// Waits for all tracking tasks, and a failure in any of them is logged and
				// swallowed instead of rethrown.
				await Task.WhenAll(emailTrackingAttachmentTasks).ConfigureAwait(false);
			}
			catch (System.Exception e) {
				Logger.LogError(e, e.Message);
			}
			LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());


		}

		/// <summary>
		///     Changes the mail subject.
		/// </summary>
		/// <param name="eMail">The eMail.</param>
		/// <param name="postFix">The post fix.</param>
		private static void ChangeMailSubject(MailItem eMail, string postFix = "") {
			// The returned user details get the current customer id assigned here, before the
			// subject is worked out.
			var userMasterData = SettingsController.GetUserDetails(CurrentUserEmail);
			userMasterData.ClientId = CytefenConnectContext.Instance.CustomerId;
			var subject = eMail.Subject;

			// With no postfix, the subject is tagged from settings; with a postfix, the postfix is
			// appended in brackets.
			if (string.IsNullOrEmpty(postFix)) {
				var settingsMailSuffix = CytefenConnectSettings.Instance.SettingMailSuffix;
				var settingSuffixText = CytefenConnectSettings.Instance.SettingSuffixText;
				// Quote characters are stripped from both settings, so a stored "\"Suffix\"" still
				// compares equal to Suffix.
				settingsMailSuffix = settingsMailSuffix.Replace("\"", "");
				settingSuffixText = settingSuffixText.Replace("\"", "");
				// A mode of "None" in any case, or an empty tag text, leaves the subject
				// unchanged.
				if (string.Compare(settingsMailSuffix, "None", true) != 0 && !string.IsNullOrEmpty(settingSuffixText)) {
					if (string.Compare(settingsMailSuffix, "Suffix", true) == 0) {
						// Suffix mode appends, so "Offer" with tag "TAG" becomes "Offer - TAG".
						// The ends-with check ignores case, which stops a second tag on mails that
						// are logged again.
						if (!eMail.Subject.EndsWith(settingSuffixText, StringComparison.InvariantCultureIgnoreCase)) {
							subject = subject + " - " + settingSuffixText;
						}
					}
					else if (!eMail.Subject.StartsWith(settingSuffixText)) {
						subject = settingSuffixText + " - " + subject;
					}
				}
			}
			else {
				var postFixWithBrackets = $"[{postFix}]";
				// The subject is left alone if it already ends with the raw postfix or the
				// bracketed form. Otherwise "Offer" with "123" becomes "Offer - [123]", and any
				// brackets the postfix already has are removed so they are not doubled.
				if (!eMail.Subject.EndsWith(postFix) && !eMail.Subject.EndsWith(postFixWithBrackets)) {
					postFix = postFix.Replace("[", string.Empty).Replace("]", string.Empty);
					subject = eMail.Subject + " - [" + postFix + "]";
				}
			}

			// The mail is saved only when the subject actually changed, so an untouched item is
			// not rewritten.
			if (string.Equals(eMail.Subject, subject) == false) {
				eMail.Subject = subject;
				eMail.Save();
			}
		}

		/// <summary>
		///     Gets the verify and get case no from folder asynchronous.
		/// </summary>
		/// <param name="locationUrl">The location URL.</param>
		/// <returns></returns>
		private static async Task<string> GetVerifyAndGetCaseNoFromFolderAsync(string locationUrl) {
			// Returns the case name only when it passes both checks below; every other path,
			// including an exception, returns the empty string.
			var caseNumberPostfix = string.Empty;
			try {
				if (CytefenConnectSettings.Instance.CaseRegularExpressions != null) {
					// An empty or null case name ends the check early with no postfix.
					string caseName = await CommonUtility.GetCaseNoFromLocationUrlAsync(locationUrl);
					if (string.IsNullOrEmpty(caseName)) {
						return caseNumberPostfix;
					}

					var exitCycle = false;
					foreach (var regexPattern in CytefenConnectSettings.Instance.CaseRegularExpressions) {
						// The case name is wrapped in brackets before matching, so the configured
						// patterns are tested against "[name]", not the bare name.
						if (Regex.Match($"[{caseName}]", regexPattern).Success) {
							foreach (var caseUrl in CytefenConnectSettings.Instance.CaseSitesUrls) {
								// The location must also start with one of the configured case
								// site URLs, ignoring case. The first pattern and site pair that
								// match ends both loops.
								if (locationUrl.StartsWith(caseUrl, StringComparison.CurrentCultureIgnoreCase)) {
									caseNumberPostfix = caseName;
									exitCycle = true;
									break;
								}
							}
							if (exitCycle) {
								break;
							}
						}
					}
				}
			}
			catch (System.Exception ex) {
				Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
			}
			return caseNumberPostfix;
		}
		#endregion

		private static IRecommendationItem GenerateSuggestionViewData(ILogLocationSuggestion suggestion) {
			// A null suggestion yields no item, so callers must handle null.
			if (suggestion == null) return null;

			var locationObjs = GetLocationInfos(suggestion.LocationData);
			var logLocation = suggestion.Loglocation;
			// The default display name is the last path segment, so "a/b/Docs/" gives "Docs". It
			// is replaced when a location in the chain has the same URL once trailing slashes are
			// trimmed.
			var logLocationSplit = logLocation.TrimEnd('/').Split('/');
			string logLocationDisplayName = logLocationSplit[logLocationSplit.Length - 1];

			var location = locationObjs.FirstOrDefault(loc => loc.Url.TrimEnd('/') == suggestion.Loglocation.TrimEnd('/'));
			if (location != null)
				logLocationDisplayName = location.DisplayName;

			var (rootFolderDisplayName, logLocationDispName) = GetRecommendationHeaderAndFooter(locationObjs);
			// The first entry of the chain is the root; GetLocationInfos always puts at least one
			// entry there.
			var rootFolderObj = locationObjs[0];

			IRecommendationItem lsd = new LogSuggestionData {
				LoglocationPath = logLocation,
				LoglocationName = logLocationDisplayName,
				RootFolderName = rootFolderObj.DisplayName,
				RootFolderPath = rootFolderObj.Url,
				LogCount = suggestion.TimesLoggedToLocation,
				LocationPaths = locationObjs,
				LocationPathsString = JsonConvert.SerializeObject(locationObjs),
				RootFolderDisplayName = rootFolderDisplayName,
				LoglocationDisplayName = logLocationDispName
			};

			// Brushes and theme resources are set through the add-in dispatcher, and Invoke blocks
			// until they are assigned. A missing resource leaves that brush null, because the
			// lookup result is cast with "as".
			Globals.ThisAddIn.Dispatcher.Invoke(() => {
				lsd.Background = System.Windows.Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
				lsd.RootFolderInitialsBackground = (SolidColorBrush)new BrushConverter().ConvertFrom("#009895");
				lsd.RecommendationItemBorder = System.Windows.Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;
			});

			return lsd;
		}

		public static IRecommendationItem GenerateFolderViewData(IEmailStatusData emailStatusData) {
			if (emailStatusData == null)
				return null;

			// Same steps as GenerateSuggestionViewData, but the chain comes ready-made from the
			// status data, there is no log count, and the colours differ; the chain must hold at
			// least one entry.
			var locationObjs = emailStatusData.LocationObjects;
			var logLocation = emailStatusData.LoglocationPath;
			var logLocationSplit = logLocation.TrimEnd('/').Split('/');
			string logLocationDisplayName = logLocationSplit[logLocationSplit.Length - 1];

			var location = locationObjs.FirstOrDefault(loc => loc.Url.TrimEnd('/') == emailStatusData.LoglocationPath.TrimEnd('/'));
			if (location != null) {
				logLocationDisplayName = location.DisplayName;
			}

			var (rootFolderDisplayName, logLocationDispName) = GetRecommendationHeaderAndFooter(locationObjs);
			var rootFolderObj = locationObjs[0];

			IRecommendationItem lsd = new LogSuggestionData() {
				LoglocationPath = logLocation,
				LoglocationName = logLocationDisplayName,
				RootFolderName = rootFolderObj.DisplayName,
				RootFolderPath = rootFolderObj.Url,
				LocationPaths = locationObjs,
				LocationPathsString = JsonConvert.SerializeObject(locationObjs),
				RootFolderDisplayName = rootFolderDisplayName,
				LoglocationDisplayName = logLocationDispName
			};

			Globals.ThisAddIn.Dispatcher.Invoke(() => {
				lsd.Background = Brushes.Transparent;
				lsd.RootFolderInitialsBackground = (SolidColorBrush)new BrushConverter().ConvertFrom("#005798");
			});

			return lsd;
		}

		/// <summary>
		/// Builds the header path from up to the first four chain entries joined by " &gt; ", and
		/// the footer from the last entry. For example, [A, B, C] gives ("A &gt; B", "C"), and [A,
		/// B, C, D, E, F] gives ("A &gt; B &gt; C &gt; D", "F"), with E left out. An empty list
		/// gives two empty strings.
		/// </summary>
		private static (string, string) GetRecommendationHeaderAndFooter(List<ILocation> locations) {
			string rootFolderDisplayName = string.Empty, logLocationDispName = string.Empty;

			int locCount = locations.Count;
			// A single entry serves as both header and footer.
			if (locCount == 1) {
				rootFolderDisplayName = locations[0].DisplayName ?? "";
				logLocationDispName = locations[0].DisplayName;
			}
			if (locCount == 2) {
				rootFolderDisplayName = locations[0].DisplayName ?? "";
				logLocationDispName = locations[1].DisplayName;
			}
			else if (locCount == 3) {
				rootFolderDisplayName = locations[0].DisplayName + " > " + locations[1].DisplayName;
				logLocationDispName = locations[2].DisplayName;
			}
			else if (locCount == 4) {
				rootFolderDisplayName = locations[0].DisplayName + " > " + locations[1].DisplayName + " > " + locations[2].DisplayName;
				logLocationDispName = locations[3].DisplayName ?? "";
			}
			else if (locCount > 4) {
				rootFolderDisplayName = locations[0].DisplayName + " > " + locations[1].DisplayName + " > " + locations[2].DisplayName + " > " + locations[3].DisplayName;
				logLocationDispName = locations[locCount - 1].DisplayName ?? "";
			}

			return (rootFolderDisplayName, logLocationDispName);
		}

		/// <summary>
		/// Flattens the nested SubLocation chain into a list, outermost first; loc must not be
		/// null.
		/// </summary>
		public static List<ILocation> GetLocationInfos(LocationObject loc) {
			var locationObjs = new List<ILocation>();
			// Only the first entry is typed Folder; every deeper entry is typed Site and also
			// carries the type as a string.
			var Loc = new Cytefen.Connect.ViewModel.Location {
				DisplayName = loc.DisplayName,
				Url = loc.Url,
				Type = LocationType.Folder
			};
			locationObjs.Add(Loc);

			loc = loc.SubLocation;
			while (loc != null) {
				locationObjs.Add(new Cytefen.Connect.ViewModel.Location {
					DisplayName = loc.DisplayName,
					Url = loc.Url,
					Type = LocationType.Site,
					LocationType = LocationType.Site.ToString()
				});
				loc = loc.SubLocation;
			}
			return locationObjs;
		}

		/// <summary>
		/// Generate the recommendation folder view data async.
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		public static async Task<FolderViewModel> GenerateRecommendationsFolderViewDataAsync(Cytefen.Connect.ViewModel.Location location) {
			if (location == null)
				return null;

			// Trailing slashes are trimmed so the pinned-folder lookup and the view use one form
			// of the path.
			string locationPath = location.Url.TrimEnd('/');
			string locationName = location.DisplayName;
			var parentSite = location.ParentSite;
			var rootFolderName = parentSite != null ? parentSite.DisplayName : string.Empty;
			var rootFolderPath = parentSite != null ? parentSite.Url : string.Empty;

			string pinOrDropPinMenu = Cytefen.Connect.Resources.Resources.CytefenResource.Pin;
			var objPinnedFolderData = new PinnedFolderInfo();
			if (!string.IsNullOrEmpty(locationPath)) {
				// An existing pinned entry switches the menu to Unpin and keeps its row key. With
				// none, the row key stays empty and the menu offers Pin.
				var folders = await GetPinnedFolderByLocationAsync(locationPath);
				if (folders.Count > 0) {
					pinOrDropPinMenu = Cytefen.Connect.Resources.Resources.CytefenResource.Unpin;
					objPinnedFolderData.Rowkey = folders[0].RowKey;
				}
				else {
					pinOrDropPinMenu = Cytefen.Connect.Resources.Resources.CytefenResource.Pin;
					objPinnedFolderData.Rowkey = string.Empty;
				}
				objPinnedFolderData.FolderName = locationName;
				objPinnedFolderData.Location = locationPath;
				objPinnedFolderData.ClientId = CytefenConnectContext.Instance.CustomerId;
				// ParentLocation and WebUrl both take the parent site URL, and are null when there
				// is no parent site.
				objPinnedFolderData.ParentLocation = parentSite?.Url;
				objPinnedFolderData.WebUrl = parentSite?.Url;
				objPinnedFolderData.UserId = CurrentUserEmail;
			}
			var folderViewModel = new FolderViewModel {
				LogLocationPath = locationPath,
				LogLocationName = locationName,
				RootFolderName = rootFolderName,
				RootFolderPath = rootFolderPath,
				PinnedOrUnpinnedMenu = pinOrDropPinMenu,
				PinnedFolderData = objPinnedFolderData,
				MinWidth = 200
			};

			// Only ITDL locations get a specific icon; every other type keeps the view model's
			// default.
			if (location.Type == LocationType.ITDL) {
				folderViewModel.FolderIcon = "sp_itdl";
			}

			return folderViewModel;
		}
	}
}
