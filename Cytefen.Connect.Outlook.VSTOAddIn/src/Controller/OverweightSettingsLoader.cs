/*
 * Loads the admin and user settings XML for the current customer and copies each value into the
 * shared settings singletons and add-in globals. LoadSettingsAsync fetches both documents, either
 * from cache or after invalidating it, and picks which one supplies the user-level values based on
 * admin mode. It then reads the elements one by one, builds the case bucket list and awaits
 * LoadCaseSitesAndRegExAsync to fill the case expressions and sites. Quick access lists are merged
 * so that user order is kept, and only items the admin has checked are included. Exceptions are
 * logged and not rethrown, so a failure partway leaves earlier values written and later ones
 * unchanged.
 */
using JetBrains.Annotations;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Controllers;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel.Case;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Settings.Case;
using Cytefen.Connect.WpfControls.Settings.Objects;
using Cytefen.UrlUtilities;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    /// <summary>
    /// Holds only static members, so the settings it writes live in shared singletons rather than
    /// in an instance.
    /// </summary>
    public class OverweightSettingsLoader
    {
        /// <summary>
        /// Shared by both loaders and passed to the case regex and site controller, so its errors
        /// are logged under this class.
        /// </summary>
        [NotNull]
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<OverweightSettingsLoader>();

        /// <summary>
        /// loadsettings async method
        /// </summary>
        public static async Task LoadSettingsAsync(bool refreshCache=false)
        {
            // Everything runs inside one try. A missing element in a chain without
            // null-conditional access, or a value that Convert cannot parse, throws here. The
            // exception jumps to the catch and skips every assignment after it.
            try
            {


                // User details are looked up by the context's email. The ClientId is then taken
                // from the context's customer id rather than from the lookup.
                var user = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                user.ClientId = CytefenConnectContext.Instance.CustomerId;
                               

                // With no customer id nothing is fetched, and all previously loaded settings stay
                // as they were.
                if (!string.IsNullOrEmpty(user.ClientId))
                {

                    Setting adminSetting;
                    Setting setting;
                    // When refreshCache is true, each cache is invalidated and refilled from the
                    // source. The admin settings are always fetched before the user settings.
                    if (refreshCache)
                    {
                        adminSetting = await SettingsController.Instance.InvalidateGetSaveAdminSettingsCacheAsync(user.ClientId).ConfigureAwait(false);
                        setting = await SettingsController.Instance.InvalidateGetSaveUserSettingsCacheAsync(user.ClientId, user.UserId).ConfigureAwait(false);
                    }
                    else
                    {
                         adminSetting = await SettingsController.Instance.GetAdminSettingsAsync(user.ClientId).ConfigureAwait(false);
                         setting = await SettingsController.Instance.GetUserSettingsAsync(user.ClientId, user.UserId).ConfigureAwait(false);
                    }

                    // The raw XML strings are stored before parsing, so they are kept even if a
                    // later step throws.
                    CytefenConnectSettings.Instance.AdminsettingsXml = adminSetting.SettingXml;
                    CytefenConnectSettings.Instance.UsersettingsXml = setting.SettingXml;
                    // xmlDoc starts as the user document and supplies values a user may override.
                    // xmlDocUser always stays the user document and is only used for the user's
                    // quick access order.
                    XDocument xmlDoc = XDocument.Parse(CytefenConnectSettings.Instance.UsersettingsXml);
                    XDocument xmlDocUser = XDocument.Parse(CytefenConnectSettings.Instance.UsersettingsXml);
                    XDocument xmlDocAdmin = XDocument.Parse(CytefenConnectSettings.Instance.AdminsettingsXml);

                    // In admin mode the user-level values are read from the admin document
                    // instead. For example, NumberOfRecommendations then comes from the admin
                    // settings.
                    if (CytefenConnectContext.Instance.IsAdminModeEnabled)
                    {
                        xmlDoc = xmlDocAdmin;
                    }

                    // Only the Settings lookup is null-conditional here, so a missing
                    // EmailSubjectUpdatePosition element or Value attribute throws a
                    // NullReferenceException. That exception is caught by the outer handler.
                    CytefenConnectSettings.Instance.SettingMailSuffix =
                        xmlDocAdmin.Element("Settings")?.Element("EmailSubjectUpdatePosition").Attribute("Value").Value;

                    // Mirrored into the context's settings so code reading either object sees the
                    // same suffix.
                    CytefenConnectContext.Instance.Settings.SettingMailSuffix = CytefenConnectSettings.Instance.SettingMailSuffix;

                    CytefenConnectSettings.Instance.SettingContactDatastore =
                        xmlDocAdmin.Element("Settings")?.Element("ContactsStorageLocation").Attribute("Value").Value;

                    CytefenConnectSettings.Instance.SettingContactDatastore =
                        xmlDocAdmin.Element("Settings")?.Element("ContactsStorageLocation").Attribute("Value").Value;

                    CytefenConnectSettings.Instance.SettingSPContactListUrl =
                        xmlDocAdmin.Element("Settings")?.Element("SharePointContactsListUrl").Attribute("Value").Value;

                    CytefenConnectSettings.Instance.SettingSPContactListUrl =
                        xmlDocAdmin.Element("Settings")?.Element("SharePointContactsListUrl").Attribute("Value").Value;
                    //Fetch Configurations from Common setting
                    CytefenConnectSettings.Instance.EmailNoSubjectFileName = xmlDocAdmin.Element("Settings")?.Element("EmailNoSubjectFileName")?.Attribute("Value")?.Value;
                    // A missing element, attribute or empty value falls back to "No subject".
                    CytefenConnectSettings.Instance.EmailNoSubjectFileName = string.IsNullOrEmpty(CytefenConnectSettings.Instance.EmailNoSubjectFileName) ? "No subject" : CytefenConnectSettings.Instance.EmailNoSubjectFileName;
                   
                    CytefenConnectSettings.Instance.CaseNavigateUrl = xmlDocAdmin.Element("Settings")?.Element("CaseNavigateUrlTemplate")?.Attribute("Value")?.Value;
                    // A missing or empty value falls back to the built-in template. The template
                    // carries brace placeholders, including {caseno}.
                    CytefenConnectSettings.Instance.CaseNavigateUrl = string.IsNullOrEmpty(CytefenConnectSettings.Instance.CaseNavigateUrl) ? "{sitecollection_customer_specific_value}/SitePages/CytefenModern.aspx#/page/casepageresponsible/filter/caseall?caselistfilter={caseno}" : CytefenConnectSettings.Instance.CaseNavigateUrl;
                    CytefenConnectSettings.Instance.SettingSuffixText =
                        xmlDocAdmin.Element("Settings")?.Element("EmailSubjectUpdateText").Attribute("Value").Value;

                    {
                        var noOfSuggestions = xmlDoc.Element("Settings")?.Element("NumberOfRecommendations")
                            .Attribute("Value").Value;
                        // Quote characters are removed before parsing. For example, a Value of
                        // "\"5\"" becomes "5" and is stored as 5. Non-numeric text throws a
                        // FormatException.
                        CytefenConnectSettings.Instance.SettingNoOfSuggestions = Convert.ToInt32(noOfSuggestions.Replace(@"""", ""));
                    }

                    {
                        // Retry counter and timeout are read from the user-level document. A
                        // missing attribute makes the Replace call throw.
                        var nolOfRetry = xmlDoc.Element("Settings")?.Element("ContactFolderRetryCounter")?.Attribute("Value").Value;
                        CytefenConnectSettings.Instance.SettingContactFolderRetryCounter = Convert.ToInt32(nolOfRetry.Replace(@"""", ""));

                        var settting = xmlDoc.Element("Settings")?.Element("ContactFolderRetryTimeOut")?.Attribute("Value").Value;
                        CytefenConnectSettings.Instance.SettingContactFolderRetryTimeOut = Convert.ToInt32(settting.Replace(@"""", ""));

                        var docLinkUpdateDelay = xmlDoc.Element("Settings")?.Element("DocLinkUpdateDelay")?.Attribute("Value").Value;
                        // When DocLinkUpdateDelay is absent, the raw ContactFolderRetryTimeOut
                        // value is reused. For example, with no delay element and a timeout of
                        // "3000", the delay also becomes 3000.
                        CytefenConnectSettings.Instance.SettingDocLinkUpdateDelay = Convert.ToInt32((docLinkUpdateDelay ?? settting).Replace(@"""", ""));
                    }
                    var uploadAttachmentsSeparately = xmlDoc.Element("Settings")?.Element("UploadAttachmentsSeparately")
                        .Attribute("Value").Value;
                    // Quotes are stripped so "\"true\"" parses. Convert.ToBoolean accepts "true"
                    // or "false" in any letter case and throws on other text.
                    uploadAttachmentsSeparately = uploadAttachmentsSeparately.Replace(@"""", "");
                    {
                        CytefenConnectSettings.Instance.SettingUploadAttachments =
                            Convert.ToBoolean(uploadAttachmentsSeparately);
                    }

                    // Copied into the context settings so both settings objects agree.
                    CytefenConnectContext.Instance.Settings.SettingUploadAttachments = CytefenConnectSettings.Instance.SettingUploadAttachments;

                    // Whether the contacts export button is shown comes from the user-level
                    // document and is parsed like the other flags.
                    var cexport =
                        xmlDoc.Element("Settings")?.Element("ShowContactsExportButton").Attribute("Value").Value;
                    cexport = cexport.Replace(@"""", "");

                    {
                        CytefenConnectSettings.Instance.ShowExportValue = Convert.ToBoolean(cexport);
                    }
                    //Company Search Result
                    CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList = new string[2];
                    {

                        var filed1 = xmlDocAdmin.Element("Settings")?.Element("CompanySearchResultField1")
                            .Attribute("Value").Value;
                        // Quotes are removed, so a stored "\"Name\"" is kept as Name.
                        filed1 = filed1.Replace("\"", "");

                        CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList[0] = filed1;

                        var filed2 = xmlDocAdmin.Element("Settings")?.Element("CompanySearchResultField2")
                            .Attribute("Value").Value;
                        filed2 = filed2.Replace("\"", "");
                        CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList[1] = filed2;
                    }

                    //Adding show missing contact dialog from Add-in settings
                    {
                        // Read from the user-level document. A missing element throws and stops
                        // the rest of the load.
                        var showContactAddingDialog = xmlDoc.Element("Settings")?.Element("ShowDialogToAddMissingContact").Attribute("Value").Value;
                        showContactAddingDialog = showContactAddingDialog.Replace(@"""", "");
                        CytefenConnectSettings.Instance.ShowDialogToAddMissingContact = Convert.ToBoolean(showContactAddingDialog);

                        //Contact Mapping Configurations
                        var settingValue = GetSettingValue(xmlDoc.Element("Settings")?.Element("ContactMetadataMapping"));
                        CytefenConnectSettings.Instance.DictionaryContactMetadata = settingValue;
                        // The same contact mapping string is assigned to both the settings and the
                        // context, so both hold identical text.
                        CytefenConnectContext.Instance.DictionaryContactMetadata = settingValue;

                        //COMPANY MAPPING
                        var settingValue2 = GetSettingValue(xmlDoc.Element("Settings")?.Element("CompanyMetadataMapping"));
                        CytefenConnectSettings.Instance.DictionaryCompanyMetadata = settingValue2;

                        //LINK DOC ATTACHMENT TO MAIL 
                        var settingLinkDocAttToMail = xmlDocAdmin.Element("Settings")?.Element("LinkAttachmentsToMail").Attribute("Value").Value;
                        settingLinkDocAttToMail = settingLinkDocAttToMail.Replace(@"""", "");
                        CytefenConnectSettings.Instance.LinkDocAttachments = Convert.ToBoolean(settingLinkDocAttToMail);

                        //Teams
                        var isTeamsEnabled = xmlDocAdmin.Element("Settings")?.Element("ShowTeamsTab").Attribute("Value").Value;
                        isTeamsEnabled = isTeamsEnabled.Replace(@"""", "");
                        CytefenConnectSettings.Instance.ShowTeams = Convert.ToBoolean(isTeamsEnabled);
                        // Marks that the flag has now been loaded. This lets readers tell a loaded
                        // false apart from one never set.
                        CytefenConnectSettings.Instance.IsShowTeamsSet = true;



                        //Time format
                        var timeFormat = xmlDoc.Element("Settings")?.Element("TimeFormat").Attribute("Value").Value;
                        // Quotes are removed from the time format and the result is also written
                        // to the static Utility.TimeFormat below.
                        CytefenConnectSettings.Instance.TimeFormatSetting = timeFormat.Replace(@"""", "");


                        Utility.TimeFormat = CytefenConnectSettings.Instance.TimeFormatSetting;



                        //MaxAllowedUserMentions
                        var maxAllowedCount =
                        xmlDocAdmin.Element("Settings")?.Element("MaxAllowedUserMentions")?.Attribute("Value")?.Value;
                        // When the element is absent or empty, the previous MaxAllowedUserMentions
                        // is kept. Quote characters are removed before parsing.
                        if (!string.IsNullOrEmpty(maxAllowedCount))
                        {
                            CytefenConnectSettings.Instance.MaxAllowedUserMentions = Convert.ToInt32(maxAllowedCount.Replace(@"""", ""));
                        }

                        //Multiple company
                        var settingMultiCompany = xmlDocAdmin.Element("Settings")?.Element("ShowMultiCompanyOption").Attribute("Value").Value;
                        settingMultiCompany = settingMultiCompany.Replace(@"""", "");
                        CytefenConnectSettings.Instance.ShowMultiplecompany = Convert.ToBoolean(settingMultiCompany);

                        //File association
                        CytefenConnectSettings.Instance.FileAssociationsXML = xmlDocAdmin.Element("Settings")?.Element("FileAssociationSettings").Element("Value")?.FirstNode?.ToString();
                        Globals.ThisAddIn.FileAssociations = FileOpeningHelper.ParseFileAssociations(CytefenConnectSettings.Instance.FileAssociationsXML);

                        //Default values configuration
                        CytefenConnectSettings.Instance.DefaultValuesXML = xmlDocAdmin.Element("Settings")?.Element("DefaultValuesConfiguration").Element("Value")?.FirstNode?.ToString();
                        // The same node is read a second time and stored in the context settings
                        // as well.
                        CytefenConnectContext.Instance.Settings.DefaultValuesXML = xmlDocAdmin.Element("Settings")?.Element("DefaultValuesConfiguration").Element("Value")?.FirstNode?.ToString();

                        // The bucket configuration XML is loaded into a new list and stored
                        // globally before the case sites are fetched.
                        var caseBucketConfigXml = xmlDocAdmin.Element("Settings")?.Element("CaseBucketConfiguration").Element("Value").FirstNode?.ToString();
                        ICaseBucketList caseBucketList = new CaseBucketList();
                        caseBucketList.Load(caseBucketConfigXml);
                        Globals.ThisAddIn.CaseBucketListObject = caseBucketList;

                        // Called without refresh, so cached case data is used when present. That
                        // method catches its own errors, so a failure there does not stop the
                        // load.
                        await LoadCaseSitesAndRegExAsync(caseBucketList);


                        //QuickAccessCacheCheckInterval

                        var quickAccessCacheCheckIntervalsString = xmlDocAdmin.Element("Settings")
                            ?.Element("QuickAccessCacheCheckInterval")
                            .Element("Value").FirstNode.ToString();

                        // Tabs, newlines and carriage returns are removed and the text trimmed
                        // before deserializing. For example, "<A>\n\t<B/>\n</A>" becomes
                        // "<A><B/></A>". Line breaks inside text values are removed too.
                        quickAccessCacheCheckIntervalsString = quickAccessCacheCheckIntervalsString.Replace("\t", "").Trim();
                        quickAccessCacheCheckIntervalsString = quickAccessCacheCheckIntervalsString.Replace("\n", "").Trim();
                        quickAccessCacheCheckIntervalsString = quickAccessCacheCheckIntervalsString.Replace("\r", "").Trim();

                        // Deserialize throws when the XML does not match the type. The outer
                        // handler then skips all quick access loading.
                        Globals.ThisAddIn.QuickAccessCacheCheckIntervals =
                            Deserialize<QuickAccessCacheCheckIntervals>(quickAccessCacheCheckIntervalsString);

                        //QuickAccess settings for all items based on admin setting
                        var quickAccessString = xmlDocAdmin.Element("Settings")?.Element("QuickAccess")
                            .Element("Value").FirstNode.ToString();
                        quickAccessString = quickAccessString.Replace("\t", "").Trim();
                        quickAccessString = quickAccessString.Replace("\n", "").Trim();
                        quickAccessString = quickAccessString.Replace("\r", "").Trim();

                        var quickAccess = Deserialize<QuickAccessOptions>(quickAccessString);
                        // OrderBy is stable, so options sharing an Order value keep their document
                        // order.
                        var orderedQuickAccessOptions = quickAccess.QuickAccessOption.OrderBy(x => x.Order).ToList();

                        // A new admin list replaces the old one on every load. Options sharing a
                        // Key after the first are skipped, so the lowest-ordered one wins.
                        Globals.ThisAddIn.AdminQuickAccessItemList = new ObservableCollection<CheckBoxItem>();
                        foreach (var quickAccessOption in orderedQuickAccessOptions)
                        {
                            var citem = new CheckBoxItem(quickAccessOption.Name, quickAccessOption.IsSelected, quickAccessOption.Name);
                            if (citem != null && !Globals.ThisAddIn.AdminQuickAccessItemList.ToList().Exists(c => c.Key == citem.Key))
                            {
                                Globals.ThisAddIn.AdminQuickAccessItemList.Add(citem);
                            }
                        }

                        //QuickAccess settings for all items based on user setting

                        var quickAccessStringUser = xmlDocUser.Element("Settings")?.Element("QuickAccess")
                            .Element("Value").FirstNode.ToString();
                        quickAccessStringUser = quickAccessStringUser.Replace("\t", "").Trim();
                        quickAccessStringUser = quickAccessStringUser.Replace("\n", "").Trim();
                        quickAccessStringUser = quickAccessStringUser.Replace("\r", "").Trim();

                        // The user's options are parsed from xmlDocUser even in admin mode, so
                        // user order is always what drives the merged list.
                        var quickAccessUser = Deserialize<QuickAccessOptions>(quickAccessStringUser);
                        var orderedQuickAccessOptionUser = quickAccessUser.QuickAccessOption.OrderBy(x => x.Order).ToList();
                        //Append list based on orders
                        Globals.ThisAddIn.QuickAccessItemList.Clear();
                        foreach (var orderedQuickAccessOption in orderedQuickAccessOptionUser)
                        {
                            // Only options the admin list has checked are copied. FirstOrDefault
                            // returns null for a user option whose name is missing from the admin
                            // list, and such an option is skipped.
                            if (Globals.ThisAddIn.AdminQuickAccessItemList.Where(x => x.Key == orderedQuickAccessOption.Name).FirstOrDefault()?.IsChecked == true)
                            {
                                var citem = new CheckBoxItem(orderedQuickAccessOption.Name, orderedQuickAccessOption.IsSelected, orderedQuickAccessOption.Name);
                                if (citem != null && !Globals.ThisAddIn.QuickAccessItemList.ToList().Exists(c => c.Key == citem.Key))
                                {
                                    Globals.ThisAddIn.QuickAccessItemList.Add(citem);
                                }
                            }
                        }

                        //Append any fields that are there in admin but not in user settings
                        foreach (var itemA in Globals.ThisAddIn.AdminQuickAccessItemList)
                        {
                            if (!Globals.ThisAddIn.QuickAccessItemList.ToList().Exists(x => x.Key == itemA.Key))
                            {
                                if (itemA.IsChecked) // only if the item is checked in admin settings
                                {
                                    Globals.ThisAddIn.QuickAccessItemList.Add(itemA);
                                }
                            }
                        }

                        //excluded contact domain names
                        var _excludedDomainNames =
                            xmlDocAdmin.Element("Settings")?.Element("ExcludedContactDomainNames")?.Attribute("Value")?.Value;
                        // The value is split on commas without trimming, so "a.com, b.com" yields
                        // "a.com" and " b.com". A missing or empty value keeps the previous list.
                        if (!string.IsNullOrEmpty(_excludedDomainNames))
                        {
                            CytefenConnectContext.Instance.Settings.ExcludedDomainNames = _excludedDomainNames.Split(',').ToList();
                        }

                        //drag file max setting
                        var dragFileCountString =
                            xmlDocAdmin.Element("Settings")?.Element("DragFileCount").Attribute("Value").Value;
                        var dragFileMax = 0;
                        // Quotes are not stripped here, so a quoted or non-numeric value falls
                        // back to the default of 10, as does an empty one. A missing element
                        // throws before this check.
                        if (!string.IsNullOrEmpty(dragFileCountString) && int.TryParse(dragFileCountString, out dragFileMax))
                        {
                            //success, use parsed value 'dragFileMax'
                            CytefenConnectSettings.Instance.DragFileCount = dragFileMax;
                        }
                        else
                        {
                            //default value
                             CytefenConnectSettings.Instance.DragFileCount = 10;
                        }

                        //first queue as default for case handling
                        var firstQueueAsDefaultForCase =
                            xmlDocAdmin.Element("Settings")?.Element("FirstQueueAsDefaultForCase")?.Attribute("Value")
                                .Value;
                        // A missing element yields null and keeps the previous value. An element
                        // without a Value attribute throws. An empty value after quote removal is
                        // also ignored.
                        if (firstQueueAsDefaultForCase != null)
                        {
                            firstQueueAsDefaultForCase = firstQueueAsDefaultForCase.Replace(@"""", "");
                            if (!string.IsNullOrEmpty(firstQueueAsDefaultForCase))
                            {
                                CytefenConnectSettings.Instance.FirstQueueAsDefaultForCase =
                                    Convert.ToBoolean(firstQueueAsDefaultForCase);
                            }
                        }
                        //multi company Sent Mail xml settings
                        var sentMailXmlUploadToMultiCompany = xmlDoc.Element("Settings")?.Element("SentMailXmlUploadToMultiCompany")?.Attribute("Value")
                                .Value;
                        // Read from the user-level document and handled like
                        // FirstQueueAsDefaultForCase. A missing element or an empty value keeps
                        // the previous flag.
                        if (sentMailXmlUploadToMultiCompany != null)
                        {
                            sentMailXmlUploadToMultiCompany = sentMailXmlUploadToMultiCompany.Replace(@"""", "");
                            if (!string.IsNullOrEmpty(sentMailXmlUploadToMultiCompany))
                            {
                                CytefenConnectSettings.Instance.SentMailXmlUploadToMultiCompany = Convert.ToBoolean(sentMailXmlUploadToMultiCompany);
                            }
                        }

                        // SentMailXmlUploadVersionSupport setting
                        var sentMailXmlUploadVersionSupport = xmlDocAdmin.Element("Settings")?.Element("SentMailXmlUploadVersionSupport")?.Attribute("Value").Value;
                        // Stored as a string after quote removal, without parsing.
                        sentMailXmlUploadVersionSupport = sentMailXmlUploadVersionSupport.Replace(@"""", "");
                        CytefenConnectSettings.Instance.SentMailXmlUploadVersionSupport = sentMailXmlUploadVersionSupport;

                        //CheckInternetConnectivity
                        var checkConnectivity =
                            xmlDoc.Element("Settings")?.Element("CheckInternetConnectivity")?.Attribute("Value")?.Value;
                        // Every step of this chain is null-conditional, so a missing element or
                        // attribute simply keeps the previous flag.
                        if (checkConnectivity != null)
                        {
                            checkConnectivity = checkConnectivity.Replace(@"""", "");
                            if (!string.IsNullOrEmpty(checkConnectivity))
                            {
                                CytefenConnectSettings.Instance.CheckInternetConnectivity = Convert.ToBoolean(checkConnectivity);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers always see the task
                // complete normally.
                Logger.LogError(ex, "Exception in LoadSettingsAsync");
            }
        }

        /// <summary>
        /// Builds a new XmlSerializer for T on every call and reads the whole string. The root
        /// element must match T's XML mapping, or Deserialize throws an InvalidOperationException.
        /// </summary>
        private static T Deserialize<T>(string input) where T : class
        {
            var ser = new XmlSerializer(typeof(T));

            using (var sr = new StringReader(input))
            {
                return (T)ser.Deserialize(sr);
            }
        }

        /// <summary>
        /// Public, so it can also be called on its own to reload case data for a bucket list. With
        /// refresh true it invalidates the cache first.
        /// </summary>
        public static async Task LoadCaseSitesAndRegExAsync(ICaseBucketList caseBucketList, bool refresh = false)
        {
            try
            {
                // The controller is built from the add-in's data source provider and this class's
                // logger.
                CaseRegExAndSiteController caseRegExAndSiteController = new CaseRegExAndSiteController(Globals.ThisAddIn.DataSourceProvider, Logger);
                List<string> caseRegularExpressions;
                List<string> caseSites;
                // The empty list is replaced by the tuple deconstruction in both branches.
                var caseSitesUrls = new List<string>();
                if (refresh)
                {
                    //invalidate the cache and fetch the values again
                    var results = await caseRegExAndSiteController.InvalidateGetSaveCaseRegExAndSitesAsync(caseBucketList);
                    (caseRegularExpressions, caseSites, caseSitesUrls) = results;
                }
                else
                {
                    //this should always perform the task OR get it from the cache
                    var results = await caseRegExAndSiteController.GetCaseRegExAndSitesAsync(caseBucketList);
                    (caseRegularExpressions, caseSites, caseSitesUrls) = results;
                }
                // The three lists are written only after the fetch returns. On an exception the
                // previous lists stay in place.
                CytefenConnectSettings.Instance.CaseRegularExpressions = caseRegularExpressions;
                CytefenConnectSettings.Instance.CaseSites = caseSites;
                CytefenConnectSettings.Instance.CaseSitesUrls = caseSitesUrls;
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so LoadSettingsAsync continues after a failure here.
                Logger.LogError(ex, "Exception in LoadCaseSitesAndRegExAsync");
            }
        }

        //Read from the normal settings, by checking if its an attribute or not
        private static string GetSettingValue(XElement element)
        {
            // Stays null when the element is missing, when it has neither form, or when reading
            // throws.
            string settingValue = null;
            try
            {
                if (element != null)
                {
                    // The Value attribute is preferred. Otherwise the first node of a child Value
                    // element is returned as a string. For example, Value="x" gives "x", and a
                    // Value element holding <Map/> gives "<Map />".
                    settingValue = element.Attribute("Value") != null ? element.Attribute("Value")?.Value : element.Element("Value")?.FirstNode?.ToString();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here rather than passed on, so the caller receives null and
                // continues.
                Logger.LogError(ex, "Exception in GetSettingValue");
            }

            return settingValue;
        }
    }
}
