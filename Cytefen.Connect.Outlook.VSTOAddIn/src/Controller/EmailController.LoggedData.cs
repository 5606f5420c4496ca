/*
 * Looks up an Outlook mail's logging state against an email-tracking web service and checks which
 * chosen files already exist in a SharePoint folder. For suggestions and for selected
 * conversations, each mail goes through EmailParser to build log data. That data is either posted
 * as JSON to get log-location suggestions, or reduced to one entry and conversation id per
 * conversation. The lookup method parses only mail identifiers and fetches the logging data
 * already stored for them. The web calls share the static CytefenConnectContext values, sent both
 * as a customerId query value and as the X-CUSTID header.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.Connect.WpfControls.Recommendations;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.ServiceModel.Emails;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Exception = System.Exception;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController
    {
        #region Auto suggestion map and get mail identifiers

        /// <summary>
        /// Gets the auto suggested results for a selected mail.
        /// </summary>
        /// <param name="eMail">Selected mail.</param>
        /// <param name="noOfSuggestions">Number of suggestions</param>
        /// <returns>List of suggestions</returns>
        public static async Task<List<IRecommendationItem>> MapEmailToAutoSuggestedResultsAsync(
            Microsoft.Office.Interop.Outlook.MailItem eMail, int noOfSuggestions = 50)
        {
            // Stays empty and is returned as is when the mail is null or the service answers with
            // a failure status.
            var suggestions = new List<IRecommendationItem>();

            if (eMail == null)
            {
                return suggestions;
            }

            // The parser gets delegates rather than values, so the user email, user name and MAPI
            // session are read only when the parser calls them.
            IEmailParser mailParser = new EmailParser(
                () => CurrentUserEmail,
                () => CurrentUserName, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);

            // Max user mentions falls back to 0 when no settings instance exists; the domain list
            // is built from both the context user email and the current Outlook email.
            var logData = await mailParser.GetMailLogDataAsync(eMail.CreateMailItemWrapper(),
                CytefenConnectSettings.Instance?.MaxAllowedUserMentions ?? 0,
                EmailHelpers.ExtractDomainsFromEmailAddresses(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.CurrentOutlookEmail),
                true).ConfigureAwait(false);

            var httpClient = AuthHandler.GetEmailTrackingHttpClient();

            // With the default, the query carries noOfSuggestions=50, which passes the caller's
            // limit to the service.
            var createdEmailParserSuggestionEndpoint =
                $"{EmailTrackingBaseUrl}/_api/emailtracking/GetLogSuggestionsAsync?hostUrl={TenantUrl}&noOfSuggestions={noOfSuggestions}" +
                $"&customerId={CytefenConnectContext.Instance.CustomerId}";
            var tenantCustomerId = CytefenConnectContext.Instance.ConnectedCompanyId;

            var request = new HttpRequestMessage(HttpMethod.Post, createdEmailParserSuggestionEndpoint);

            request.Headers.Add("Accept", "application/json");
            // The query's customerId uses CustomerId, while this header uses ConnectedCompanyId,
            // so the two context values are sent separately.
            request.Headers.Add("X-CUSTID", tenantCustomerId.ToString());

            // The whole parsed log data is the POST body, serialized with Newtonsoft.Json.
            var mailJson = JsonConvert.SerializeObject(logData);

            request.Content = new StringContent(mailJson, Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);

            // Starting with an empty sequence lets a failed status fall through to an empty
            // result.
            IEnumerable<LogLocationSuggestion> matchedItems = new List<LogLocationSuggestion>();
            if (response is { IsSuccessStatusCode: true })
            {
                var responseContent = await response.Content.ReadAsStringAsync();
                matchedItems =
                    JsonConvert.DeserializeObject<IEnumerable<LogLocationSuggestion>>(responseContent);
            }

            // DeserializeObject returns null for a JSON null body, so this guard keeps the loop
            // from throwing.
            if (matchedItems is not null)
            {
                foreach (var suggestion in matchedItems)
                {
                    // Each server suggestion becomes one recommendation item, in the order the
                    // service returned them.
                    suggestions.Add(GenerateSuggestionViewData(suggestion));
                }
            }
            return suggestions;
        }
        
        
        /// <summary>
        /// It will return the EmailLoggingData already stored for the given mail.
        /// </summary>
        /// <param name="eMail">Mail to look up.</param>
        /// <returns>Logged data of the mail</returns>
        public static async Task<IEnumerable<EmailLoggingData>> GetEmailLoggedDataAsync(
            Microsoft.Office.Interop.Outlook.MailItem eMail)
        {
            // This empty default is returned when the status is a failure or when any step in the
            // try block throws.
            IEnumerable<EmailLoggingData> matchedItems = new List<EmailLoggingData>();
            try
            {
                // Only identifiers are needed here, so this parser is built without the user-name
                // delegate.
                IEmailParser mailParser = new EmailParser(() => CurrentUserEmail, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);
                (string mailIdentifier, string convToic) = await
                    mailParser.GetMailIndentificatorsAsync(eMail.CreateMailItemWrapper())
                        .ConfigureAwait(false);

                var httpClient = AuthHandler.GetEmailTrackingHttpClient();

                // Identifiers are escaped because they can hold reserved characters; for example a
                // topic "Re: Q&A" becomes "Re%3A%20Q%26A", so the ampersand cannot split the
                // query.
                var getLookupEndpoint =
                    $"{EmailTrackingBaseUrl}/_api/emailtracking/GetLookupAsync?hostUrl={TenantUrl}&mailId={Uri.EscapeDataString(mailIdentifier)}" +
                    $"&conversationTopic={Uri.EscapeDataString(convToic)}" +
                    $"&customerId={CytefenConnectContext.Instance.CustomerId}";
                var tenantCustomerId = CytefenConnectContext.Instance.ConnectedCompanyId;

                // A GET with no body; only the customer header is added.
                var request = new HttpRequestMessage(HttpMethod.Get, getLookupEndpoint);
                request.Headers.Add("X-CUSTID", tenantCustomerId.ToString());

                var response = await httpClient.SendAsync(request).ConfigureAwait(false);

                if (response is { IsSuccessStatusCode: true})
                {
                    var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // If the body is JSON null, the method returns null rather than the empty
                    // default.
                    matchedItems =
                        JsonConvert.DeserializeObject<IEnumerable<EmailLoggingData>>(responseContent);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers see an empty sequence instead of an
                // exception.
                Logger.LogError(e.ToString(),
                    "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return matchedItems;
        }
        
         /// <summary>
        ///     Gets the entry id and the conversation id of the newest mail in each selected conversation.
        /// </summary>
        /// <returns>Tuple of the match ids and conversation ids of the selected items in the current folder</returns>
        public static async Task<(List<string>, List<string>)> GetMatchIdsFromSelectedOutlookMails()
        {
            var matchIds = new List<string>();
            var conversationIds = new List<string>();

            // Asking for conversation headers makes each selected entry a whole conversation
            // rather than a single mail.
            var oSelectedMail =
                Globals.ThisAddIn.Application.ActiveExplorer()
                    .Selection.GetSelection(OlSelectionContents.olConversationHeaders);
            // With nothing selected, both lists come back empty.
            if (oSelectedMail.Count >= 1)
            {
                IEmailParser mailParser = new EmailParser(() => CurrentUserEmail, () => CurrentUserName,
                    () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);

                // Each conversation adds at most one id to each list, and both lists grow
                // together, so index i in one matches index i in the other.
                foreach (ConversationHeader conversationHeader in oSelectedMail)
                {
                    EmailLoggingData matchedInboundMail = null;
                    EmailLoggingData matchedOutboundMail = null;

                    foreach (var eMail in conversationHeader.GetItems())
                    {
                        // Items that are not MailItem, such as meeting or report items, are
                        // skipped and never parsed.
                        if (eMail is not Microsoft.Office.Interop.Outlook.MailItem mail)
                        {
                            continue;
                        }

                        // Every mail in the conversation is parsed fully just to read its
                        // direction, time and ids.
                        var matchedMail = await mailParser.GetMailLogDataAsync(mail.CreateMailItemWrapper(),
                                CytefenConnectSettings.Instance.MaxAllowedUserMentions,
                                EmailHelpers.ExtractDomainsFromEmailAddresses(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.CurrentOutlookEmail),
                                true)
                            .ConfigureAwait(false);
                        if (matchedMail.EmailData.EmailDirection == EmailDirection.Incoming)
                        {
                            // The first incoming mail seen becomes the candidate and is replaced
                            // only by a strictly later ReceivedTime; for times 09:00, 11:00, 10:00
                            // the 11:00 mail wins, and on a tie the earlier-seen mail stays.
                            matchedInboundMail ??= matchedMail;
                            if (matchedInboundMail.EmailData.ReceivedTime < matchedMail.EmailData.ReceivedTime)
                            {
                                matchedInboundMail = matchedMail;
                            }
                        }

                        // Mails with any other direction count toward neither candidate.
                        if (matchedMail.EmailData.EmailDirection == EmailDirection.Outgoing)
                        {
                            matchedOutboundMail ??= matchedMail;

                            if (matchedOutboundMail.EmailData.ReceivedTime < matchedMail.EmailData.ReceivedTime)
                            {
                                matchedOutboundMail = matchedMail;
                            }
                        }
                    }

                    // Incoming mail takes priority: with an incoming mail at 10:00 and an outgoing
                    // reply at 12:00, the 10:00 incoming mail's ids are used.
                    if (matchedInboundMail != null)
                    {
                        matchIds.Add(matchedInboundMail.EmailData.EntryId);
                        conversationIds.Add(matchedInboundMail.EmailData.ConversationId);
                    }
                    else
                    {
                        // Outgoing ids are used only for conversations with no incoming mail; a
                        // conversation with neither adds nothing.
                        if (matchedOutboundMail != null)
                        {
                            matchIds.Add(matchedOutboundMail.EmailData.EntryId);
                            conversationIds.Add(matchedOutboundMail.EmailData.ConversationId);
                        }
                    }
                }
            }

            // Returns match ids first and conversation ids second, aligned by index.
            return (matchIds, conversationIds);
        }

        #endregion
        
        #region Filter out common files that are present in current folder

        /// <summary>
        ///     Gets the similar file present in the database as of now.
        /// </summary>
        /// <param name="folderUrl">Url of the folder to check</param>
        /// <param name="fileCollection">List of file name that user has selected</param>
        /// <returns>dictionary of file name associated with the current matchid</returns>
        public static async Task<Dictionary<string, int>> GetExistingFileListAsync(
            List<string> fileCollection, string folderUrl)
        {
            Logger.LogInformation("[VSTOAddIn][EmailController][GetExistingFileListAsync]Entered in method");
            // An empty or null file list, or an empty folder URL, makes the method return null
            // rather than an empty dictionary, so callers must check for null.
            if (fileCollection is { Count: > 0 } && !string.IsNullOrEmpty(folderUrl))
            {
                Logger.LogTrace($"[VSTOAddIn][EmailController][GetExistingFileListAsync] File count {fileCollection.Count}");

                // The folder URL is wrapped so the provider can pick the data source that handles
                // that location.
                var containerLocationInformation = new SharePointLocationInformation(folderUrl);
                var matchIdsLocationDataSource =
                    Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(containerLocationInformation);
                // The container location must be resolved first because the field lookup takes it
                // as input.
                var containerLocation = await matchIdsLocationDataSource.GetContainerLocation(containerLocationInformation);
                var fields = await matchIdsLocationDataSource.GetLocationFields(containerLocation);

                Logger.LogTrace("[VSTOAddIn][EmailController][GetExistingFileListAsync] File count created objects from data source");

                // The matching itself is done by the UploadFile helper, and its dictionary is
                // returned unchanged.
                var matchedSharePointItems = await Cytefen.Connect.Controllers.Utility.UploadFile.GetExistingFileListAsync(
                    fileCollection, containerLocation, fields);

                Logger.LogInformation("[VSTOAddIn][EmailController][GetExistingFileListAsync]method exited and file collection is not null");

                return matchedSharePointItems;
            }

            Logger.LogInformation("[VSTOAddIn][EmailController][GetExistingFileListAsync]method exited");

            // Null marks the skipped lookup described at the guard above.
            return null;
        }

        #endregion
    }
}
