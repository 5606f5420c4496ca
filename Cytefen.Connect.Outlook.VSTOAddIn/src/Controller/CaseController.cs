/*
 * Connects the Outlook add-in to case lists. It loads the case bucket configuration from client
 * settings, resolves case list data sources and containers from location XML, creates case items,
 * waits for a new case's folder to become available and uploads selected mail into it. It also
 * finds a contact's cases by querying the first bucket's case list, and turns a location URL into
 * a case title by checking its case number against configured expressions and site prefixes, then
 * querying the case list by CaseNo. Title lookups are kept for one day in the process-wide
 * MemoryCache under the case number, and case list URLs are cached per root folder URL in
 * CacheManager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    using Microsoft.Extensions.Logging;
    using System;
    using LoggerHelp;
    using Cytefen.Connect.Common;
    using Cytefen.Connect.Context;
    using Cytefen.Connect.WpfControls.Settings.Case;
    using Cytefen.LocationData.Abstraction.DataSource;
    using Cytefen.LocationData.Abstraction.DataSource.Functions;
    using Cytefen.LocationData.Abstraction.Extensions;
    using Cytefen.LocationData.Abstraction.HandlerFunctions;
    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Query;
    using Cytefen.LocationData.Abstraction.Schema.Information;
    using Cytefen.LocationData.Abstraction.Schema.Providers;
    using Cytefen.LocationData.Query;
    using Cytefen.LocationData.Query.Criteria;
    using Cytefen.LocationData.SharePoint.LocationInfo;
    using Controllers.DataSource;
    using Controllers.DataSource.LocationResolvers;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Xml.Linq;
    using System.Runtime.Caching;
    using Connect.DataProvider.SharePoint;
    using Connect.ViewModel;
    using Connect.ViewModel.Model;
    using Connect.DataProvider.Base;
    using Controllers;
    using Microsoft.Office.Interop.Outlook;
    using System.Text.RegularExpressions;
    using Controllers.Authentication;
    using Microsoft.Toolkit.Diagnostics;
    using System.Net.Http.Headers;
    using Exception = System.Exception;


    public static class CaseController
    {
        /// <summary>
        /// Created once in the static constructor, using ICaseBucketList as the logger category
        /// type.
        /// </summary>
        private static readonly ILogger Logger;
        /// <summary>
        /// Read by GetCaseListDataSource, so it must be assigned before that call;
        /// GetContactCasesAsync assigns it from the shared SharePoint provider on each call.
        /// </summary>
        public static DataSourceProvider DataSourceProvider { get; set; }
        /// <summary>
        /// MemoryCache.Default is shared by the whole process, so entries written by SetCache are
        /// visible to every caller and are keyed only by case number.
        /// </summary>
        private static readonly ObjectCache Cache = MemoryCache.Default;

        static CaseController()
        {
            Logger = SerilogLogger.CreateLogger<ICaseBucketList>();
        }
        /// <summary>
        /// This method Loads Case bucket Config from client setting
        /// </summary>
        /// <returns></returns>

        public static async Task LoadCaseBucketsAsync()
        {
            try
            {
                UserDetail userDetail;
                // With no signed-in user email, nothing is loaded and any bucket list already on
                // the task pane control stays as it was.
                if (CytefenConnectContext.Instance.UserEmailId != null)
                {

                    userDetail = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                    // The client id comes from the context's customer id, not from the stored user
                    // details, so the settings lookup is scoped to the current customer.
                    userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;
                    var caseBucketConfig =
                        await SettingsController.Instance.GetSettingTagValueAsync(userDetail, true,
                        "CaseBucketConfiguration");
                    ICaseBucketList caseBucketList = new Cytefen.Connect.ViewModel.Case.CaseBucketList();
                    caseBucketList.Load(caseBucketConfig);
                    // The loaded list is what GetContactCasesAsync later reads through
                    // TpControl.CaseBucketListObject.
                    Globals.ThisAddIn.TpControl.CaseBucketListObject = caseBucketList;
                }



            }
            catch (Exception ex)
            {
                // Failures in loading the settings or the buckets are logged and swallowed, so
                // callers never see an exception from this method.
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails(nameof(LoadCaseBucketsAsync)));
            }
        }
        /// <summary>
        /// This method Gives datasource provider for perticular case container
        /// </summary>
        /// <param name="caseListLocationXml"></param>
        /// <returns></returns>
        public static IDataSource GetCaseListDataSource(XElement caseListLocationXml)
        {
            // Uses the static DataSourceProvider property, which must already be set; the location
            // XML selects which data source handles the case list.
            var dataSource = DataSourceProvider.GetDataSourceByLocationSchema(caseListLocationXml);
            return dataSource;
        }


        /// <summary>
        /// It takes the datasource and fullpath and then give back the container for this particular site
        /// </summary>
        /// <param name="caseListLocationXml"></param>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public static async Task<IContainerLocation> GetCaseListContainerAsync(XElement caseListLocationXml, IDataSource dataSource)
        {
            // The data source is cast with 'as' to two separate interfaces, so it must implement
            // both ISerializationProvider and IContainerLocationProvider for this to work.
            var serializationProvider = dataSource as ISerializationProvider;
            // The XML is first turned into location information by the data source's own
            // serializer, and that result is what the container lookup takes.
            var locationInformation = serializationProvider.LocationInformationSerializer.DeSerialize(caseListLocationXml);
            var iContainerLocationProvider = dataSource as IContainerLocationProvider;
            var containerLocation = await iContainerLocationProvider.GetContainerLocation(locationInformation);
            return containerLocation;
        }
        /// <summary>
        /// It returns all the possible views from container by passing the name of view,
        /// in our case it would be Edit view
        /// </summary>
        /// <param name="caseListContainer"></param>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        [JetBrains.Annotations.NotNull]
        public static Task<IReadOnlyList<IView>> GetCaseListContainerViewsAsync(
            IContainerLocation caseListContainer, IDataSource dataSource)
        {
            var locationViewSchemaProvider = dataSource as ILocationViewSchemaProvider;
            // Only views of the "Edit" kind are requested; the data source must implement
            // ILocationViewSchemaProvider.
            return locationViewSchemaProvider.GetLocationViews(caseListContainer, "Edit");
        }
        /// <summary>
        /// Create a new item in the container along with the provided values
        /// </summary>
        /// <param name="caseListContainer"></param>
        /// <param name="dataSource"></param>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        public static async Task<IContainerLocationItem> CreateCaseItemAsync(
            IContainerLocation caseListContainer, IDataSource dataSource, Dictionary<string, object> fieldValues)
        {
            // The item is created empty in the container and its fields are filled in afterwards,
            // one awaited write at a time in dictionary order.
            var newCaseItem = await caseListContainer.CreateHandlerItem();
            foreach (var keyValuePair in fieldValues)
                await newCaseItem.FieldValues[keyValuePair.Key].SetValue(keyValuePair.Value);
            // Saving happens only after all fields are set, so the stored item holds every value
            // in fieldValues.
            await newCaseItem.SaveHandlerItem(false);
            return newCaseItem;
        }
        /// <summary>
        /// Gets Sharepoint loaction information from newly created case
        /// </summary>
        /// <param name="fileContainerLocationXml">XML containg builder information</param>
        /// <param name="pollCase">Settings of by which the title updating in created item will be polled</param>
        /// <param name="newCaseItem">Reference of the newly created case item</param>
        /// <param name="dataSource">Reference to the current file container</param>
        /// <returns>returns the <see cref="ILocationInformation"/>  form provided xml after getting the correct title updated docemnt url</returns>
        public static async Task<ILocationInformation> GetCaseFolderContainerAsync(XElement fileContainerLocationXml, IPollCase pollCase, IContainerLocationItem newCaseItem, IDataSource dataSource)
        {
            // Collects every descendant of the builder's LocationUrl whose Type attribute is
            // "FieldValue"; these name the item fields that make up the folder title.
            var folderFieldBuilder = fileContainerLocationXml?.Element("LocationInformationBuilder")?.Element("Location")?.Element("LocationUrl")?.Descendants()
                .Where(x => (string)x.Attribute("Type") == "FieldValue");
            var caseTitleFieldName = string.Empty;
            if (folderFieldBuilder != null)
            {
                // Joins the Field attribute of each getter with a pipe, so getters for fields A
                // and B give "A|B|", which the next line trims to "A|B". Each matched element must
                // carry a Field attribute.
                caseTitleFieldName = folderFieldBuilder.Aggregate(caseTitleFieldName, (current, fieldValueGetter) => current + fieldValueGetter.Attribute("Field").Value + "|");
                if (caseTitleFieldName.EndsWith("|")) caseTitleFieldName = caseTitleFieldName.Remove(caseTitleFieldName.Length - 1);
            }
            else
                caseTitleFieldName = fileContainerLocationXml?.Element("LocationInformationBuilder")?.Element("Location")?.Element("LocationUrl")?.Descendants()
                    .FirstOrDefault(x => x.Attribute("Type")?.Value == "PostFix")?.Element("Getter")?.Descendants()
                    .FirstOrDefault(x => x.Attribute("Type")?.Value == "FieldValue")?.Attribute("Field")?.Value;
            // The folder URL is read first because it becomes the title whenever no title field
            // name was found.
            var folderUrl = await newCaseItem.FieldValues["DocumentFolderRelativeUrl"].GetValue();
            var caseTitle = string.IsNullOrEmpty(caseTitleFieldName)
                ? folderUrl
                : await newCaseItem.FieldValues[caseTitleFieldName].GetValue();
            // Retries and the delay in milliseconds come from the poll settings and are converted
            // to integers here.
            var retries = Convert.ToInt32(pollCase.Retries);
            var retryTimeOut = Convert.ToInt32(pollCase.RetryTimeOut);
            // Polls while the title is blank. Because the check is post-decrement with >= 0,
            // Retries = 2 allows three reloads (retries 2, 1, 0) before the loop stops, each one
            // after a RetryTimeOut delay.
            while (string.IsNullOrWhiteSpace(caseTitle as string) && retries-- >= 0)
            {
                await Task.Delay(retryTimeOut);
                // The item is fetched again from the data source so that values filled in on the
                // server after creation can be seen.
                newCaseItem = await dataSource.GetContainerLocationItem(newCaseItem.LocationInformation);
                folderUrl = await newCaseItem.FieldValues["DocumentFolderRelativeUrl"].GetValue();
                caseTitle = string.IsNullOrEmpty(caseTitleFieldName)
                    ? folderUrl
                    : await newCaseItem.FieldValues[caseTitleFieldName].GetValue();
            }
            // If the title is still empty after all retries, null is returned and no folder
            // location is built.
            if (string.IsNullOrEmpty(caseTitle?.ToString())) return null;
            // The builder reads the refreshed case item to produce the folder location XML, using
            // the add-in's own DataSourceProvider rather than the static property of this class.
            var folderLocationXml = await LocationBuilderFactory.CreatBuilder(
                fileContainerLocationXml.Element("LocationInformationBuilder")).BuildAsync(newCaseItem, Globals.ThisAddIn.DataSourceProvider);
            var folderLocationInformation = dataSource.LocationInformationSerializer.DeSerialize(folderLocationXml);
            // Resolves the container to get its canonical location information;
            // ConfigureAwait(false) means the rest of the method may continue off the original
            // context.
            var folderContainer = await dataSource.GetContainerLocation(folderLocationInformation).ConfigureAwait(false);
            return folderContainer.LocationInformation;
        }

        /// <summary>
        /// Uploads the selected Email and attachments of the case to Sharepoint
        /// </summary>
        /// <param name="locationInformation">Handler of container where email will be upload</param>
        /// <param name="caseBucket">Reference of the caseBucket to which the case belongs</param>
        /// <param name="caseItem">Referene of the case item, used in this function to get matter number in the email postfix</param>
        /// <returns>Return a list <see cref="List{IUploadStatus}"/> of items </returns>
        public static async Task<List<IUploadStatus>> UploadMailToCaseFolderAsync(ILocationInformation locationInformation, ICaseBucket caseBucket, IContainerLocationItem caseItem)
        {
            // The location must be SharePoint location information, since the web URL and folder
            // URL are read from it directly.
            var sharePointLocationInformation = locationInformation as SharePointLocationInformation;
            string siteUrl = sharePointLocationInformation.WebUrl;
            string folderUrl = sharePointLocationInformation.FolderUrl;
            var extractAttachments = caseBucket.ExtractAttachments;
            // Looks in the bucket's PostActions for an Action named "AppendEmailPostFix"; its
            // FieldValue attribute names the case item field whose value is appended to uploaded
            // mail.
            var appendEmailPostFix =
                caseBucket.PostActions?.Elements("Action")
                    .FirstOrDefault(a => a.Attribute("Name").Value == "AppendEmailPostFix")
                    ?.Attribute("FieldValue")?.Value;
            // With no such action the postfix is an empty string; otherwise it is the named
            // field's value from the case item.
            var postFix = appendEmailPostFix == null
                ? string.Empty
                : await caseItem.FieldValues[appendEmailPostFix].GetValue();

            var currentOutlookNameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
            var currentOutlookExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            var currentSelection = currentOutlookExplorer.Selection;
            // Returns the entry ids and conversation ids of the latest incoming mail for the
            // conversation; the first entry id, if any, is uploaded first.
            var (mailItemsEntryIdList, mailItemsConversationId) = await EmailController.GetLatestIncomingMailItemByConversation();
            List<IUploadStatus> uploadStatuses = new List<IUploadStatus>();
            try
            {
                if (mailItemsEntryIdList.Count > 0)
                {
                    // The entry id is resolved through the MAPI namespace; each upload is saved as
                    // Subject + ".eml" in the case folder.
                    var mailItem = currentOutlookNameSpace.GetItemFromID(mailItemsEntryIdList[0]) as MailItem;
                    var uploadMailAndAttachments =
                        await EmailController.UploadMailAndAttachmentAsync(mailItem, siteUrl, folderUrl,
                            mailItem.Subject + ".eml", extractAttachments, null,
                            postFix.ToString(), true, true);
                    uploadStatuses.AddRange(uploadMailAndAttachments);
                }

                // Outlook Selection collections are 1-based, so index 1 is the first selected
                // item; only a MailItem is uploaded.
                if (currentSelection.Count > 0 && currentSelection[1] is MailItem)
                {
                    var mailItem = currentSelection[1] as MailItem;

                    // if already uploaded ignore this mail
                    if (mailItemsEntryIdList.Contains(mailItem.EntryID) ||
                        mailItemsConversationId.Contains(mailItem.ConversationID))
                        return uploadStatuses;

                    var uploadMailAndAttachments =
                        await EmailController.UploadMailAndAttachmentAsync(mailItem, siteUrl, folderUrl,
                            mailItem.Subject + ".eml", extractAttachments, null,
                            postFix.ToString(), true, true);
                    uploadStatuses.AddRange(uploadMailAndAttachments);
                }
            }
            catch
            {
                // Upload exceptions are passed on to the caller unchanged, so any statuses
                // collected so far are not returned.
                throw;
            }

            return uploadStatuses;
        }

        /// <summary>
        /// Gets contact related cases details for multiple buckets
        /// </summary>
        /// <param name="contactUid">Reference of the contact whose cases to find</param>
        /// <returns> A list of <see cref="CaseResult"/>  for maching contact</returns>
        public static async Task<List<CaseResult>> GetContactCasesAsync(string contactUid)
        {
            List<CaseResult> result = new List<CaseResult>();
            // With no case buckets loaded there is nothing to query, and an empty list is
            // returned.
            if (Globals.ThisAddIn.TpControl.CaseBucketListObject.Count() == 0)
                return result;
            // Assigns the static provider so that GetCaseListDataSource below has a provider to
            // use.
            DataSourceProvider = await GlobalDataSourceProvider.SharePointProviderObject();
            // Only the first configured bucket is searched; other buckets are not queried.
            var selectedBucket = Globals.ThisAddIn.TpControl.CaseBucketListObject.ToList()[0];
            if (selectedBucket != null)
            {
                var containerLocationXml = selectedBucket.CaseContainer.Location;
                // The case container's URL is read straight from the LocationUrl element, and a
                // missing or empty value gives an empty result.
                var containerLocationUrl = containerLocationXml.Element("LocationUrl")?.Value;
                if (!string.IsNullOrEmpty(containerLocationUrl))
                {
                    var uri = new Uri(containerLocationUrl);
                    var locationInformation = new SharePointLocationInformation(containerLocationUrl);
                    var caseContainer = await GetCaseListDataSource(containerLocationXml).GetContainerLocation(locationInformation);
                    var containerProperties = await caseContainer.GetLocationHandlerFields();

                    // The "Display" views supply both the selected columns and the default view of
                    // the result; at least one view must exist, because the first is used without
                    // a null check.
                    var views = await caseContainer.GetLocationHandlerViews("Display");

                    // Filters the case list on ContactPersonID equal to the contact uid, so the
                    // container must have a field with that name.
                    var fieldValueGetter = new LocationDataQuery(new FieldFilterCriteria(containerProperties["ContactPersonID"], Cytefen.LocationData.Abstraction.Schema.Information.FilterOperator.Equals, contactUid), null, null, null)
                    {
                        Select = views.FirstOrDefault().Fields.Select(f => new SelectCriteria(f)),
                        Options = new QueryOptions
                        {
                            ViewScope = "Recursive"
                        }
                    };
                    var query = await caseContainer.QueryPaged(fieldValueGetter);
                    // One CaseResult holding all matching items is added only when the query
                    // returns at least one item.
                    if (query.Items.Count > 0)
                    {
                        CaseResult caseResult = new CaseResult
                        {
                            CaseItems = query.Items.ToList(),
                            DefaultView = views.FirstOrDefault()
                        };
                        result.Add(caseResult);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Verifies whether the file is a case file if it is then gets case no form the file and returns <see cref="CaseTitle"/> infromation for that case
        /// </summary>
        /// <param name="locationUrl">Sharepoint Full Url of the file</param>
        /// <param name="rootFolderUrl">Sharepoint Root Folder Url of the site the file belongs to </param>
        /// <returns>This method return <see cref="CaseTitle"/> of the provided <paramref name="locationUrl"/> </returns>
        public static async Task<CaseTitle> GetVerifyAndGetCaseNoFromFolderAsync(string locationUrl, string rootFolderUrl)
        {
            CaseTitle caseTitle = new CaseTitle();
            try
            {
                // Both the expression list and the site URL list must be configured; otherwise an
                // empty CaseTitle is returned with IsCaseNumber left unset.
                if (CytefenConnectSettings.Instance.CaseRegularExpressions != null &&
                    CytefenConnectSettings.Instance.CaseSitesUrls != null)
                {
                    var caseNo = await CommonUtility.GetCaseNoFromLocationUrlAsync(locationUrl);
                    if (string.IsNullOrEmpty(caseNo))
                        return caseTitle;
                    foreach (var caseRegularExpression in CytefenConnectSettings.Instance.CaseRegularExpressions)
                    {
                        // The case number is wrapped in brackets before matching, so for case
                        // number "123" each expression is tested against "[123]"; expressions that
                        // do not match are skipped.
                        if (!Regex.Match("[" + caseNo + "]", caseRegularExpression, RegexOptions.IgnoreCase).Success)
                            continue;
                        // A cached entry is returned as it is, including empty titles stored for
                        // numbers that were not found or were on other sites.
                        if (Cache.Get(caseNo) is CaseTitle caseTitleFromCache)
                            return caseTitleFromCache;
                        var caseListUrl = string.Empty;
                        try
                        {
                            caseListUrl = await GetCaseListUrlAsync(locationUrl, rootFolderUrl);
                        }
                        catch (Exception e)
                        {
                            // A failure while resolving the case list URL is logged and turned
                            // into an empty URL, which makes the method return an empty title
                            // without caching it.
                            Logger.LogError(e, e.ToString());
                        }

                        if (string.IsNullOrEmpty(caseListUrl))
                            return caseTitle;
                        //ensure user is accessing respective client's sharepoint site
                        bool isValidSharepointSite = false;
                        // The case list URL must start with one of the configured site URLs; the
                        // first matching prefix is enough.
                        foreach (var siteUrl in CytefenConnectSettings.Instance.CaseSitesUrls)
                        {
                            if (caseListUrl.StartsWith(siteUrl))
                            {
                                isValidSharepointSite = true;
                                break;
                            }
                        }
                        if (!isValidSharepointSite)
                        {
                            // A number whose case list lies outside the configured sites is cached
                            // with an empty title, so it is not looked up again for a day.
                            SetCache(caseTitle, caseNo);
                            return caseTitle;
                        }

                        var locationInformation = new SharePointLocationInformation(caseListUrl);

                        var caseListDataSource =
                            Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation);
                        var containerLocation =
                            await caseListDataSource.GetContainerLocation(
                                locationInformation);

                        var caseListContainerFields = await containerLocation.GetLocationHandlerFields();

                        // Queries the case list for items whose CaseNo equals the extracted
                        // number, across subfolders because of the recursive scope.
                        var query = new LocationDataQuery(
                            new FieldFilterCriteria(caseListContainerFields["CaseNo"],
                                Cytefen.LocationData.Abstraction.Schema.Information.FilterOperator.Equals, caseNo), null, null, null)
                        {
                            Options = new QueryOptions
                            {
                                ViewScope = "Recursive"
                            }
                        };

                        var queryResults = await containerLocation.QueryPaged(query);
                        var caseName = string.Empty;
                        if (queryResults.Items.Count > 0)
                        {
                            // If several items match, only the first one's Title is used as the
                            // full case title.
                            var caseListItem = queryResults.Items[0];

                            var caseTitleFront = await caseListItem.FieldValues["Title"].GetValue();
                            caseName = caseTitleFront.ToString();
                            caseTitle.CaseTitleFull = caseName;
                            caseTitle.IsCaseNumber = true;
                        }
                        // The result is cached whether or not a matching item was found, and the
                        // loop stops after the first expression that matched.
                        SetCache(caseTitle, caseNo);
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                // Any other failure is logged and the CaseTitle built so far is returned, so
                // callers always get a non-null object.
                Logger.LogError(e.ToString(), "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails(nameof(GetVerifyAndGetCaseNoFromFolderAsync)));
            }

            return caseTitle;

        }

        /// <summary>
        /// Updates cache for verified case data
        /// </summary>
        /// <param name="caseTitle">Reference to the case title <see cref="CaseTitle"/></param>
        /// <param name="caseNumber">Matter number</param>
        private static void SetCache(CaseTitle caseTitle, string caseNumber)
        {
            // Entries expire one day after they are written, whether or not they are read in the
            // meantime.
            var policy = new CacheItemPolicy
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddDays(1)
            };
            // Set replaces any existing entry for the same case number, because
            // MemoryCache.Default is keyed only by that string.
            Cache.Set(caseNumber, caseTitle, policy);
        }
        /// <summary>
        /// Computes the Location url of the case list from the root folder of the provided location url
        /// </summary>
        /// <param name="locationUrl">Url of the Sharepoint Location</param>
        /// <param name="rootFolderUrl">Url of the root folder of the site</param>
        /// <returns>Returns the <see cref="string"/> value of the case list url if found else returns <see cref="string.Empty"/> </returns>
        private static async Task<string> GetCaseListUrlAsync(string locationUrl, string rootFolderUrl)
        {
            // The case list URL is cached per root folder URL, so sites sharing a root folder make
            // only one REST request.
            if (!CacheManager.Current.TryGet(rootFolderUrl, out string caseListUrl))
            {
                Uri uri = new Uri(locationUrl);

                string webUrl = uri.GetLeftPart(UriPartial.Authority);
                // Reads the web's property bag through the SharePoint REST endpoint AllProperties
                // under the root folder URL.
                string baseUrl = $"{rootFolderUrl}/_api/web/AllProperties";
                var factory = new SpDataProviderFactory(CytefenConnectHttpClientsProvider.Instance);
                var parser = factory.GetLocationParser();

                JObject joResponse = JsonConvert.DeserializeObject<JObject>(await factory.GetDataProvider(parser).GetresultsFromSharepointAsync(baseUrl, webUrl));


                // If the response has no CaseRelativeWebUrl property the indexer gives null and
                // Convert.ToString gives an empty string.
                string RelativeWebUrl = Convert.ToString(joResponse["CaseRelativeWebUrl"]);

                caseListUrl = (webUrl + RelativeWebUrl + "/Lists/CaseList");
                // The joined value always contains "/Lists/CaseList", so it is cached on every
                // successful request.
                if (!string.IsNullOrEmpty(caseListUrl))
                    CacheManager.Current.AddOrUpdate(rootFolderUrl, caseListUrl);
            }

            return caseListUrl;
        }

    }
}
