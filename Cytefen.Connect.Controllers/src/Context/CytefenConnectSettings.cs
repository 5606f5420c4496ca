/*
 * Holds the server-side settings as one process-wide object with plain settable properties.
 * Nothing here reads or checks them, so every string and list stays null, every number 0 and every
 * flag false until start-up code assigns it. CytefenConnectContext.Settings returns this same
 * object, so values set through either path are seen through both.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.Context
{
    /// <summary>
    /// The server-side settings values (admin and user settings XML and the values read from them)
    /// held for the running add-in.
    /// </summary>
    public class CytefenConnectSettings
    {
        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// CompanyController.FindCompanyAsync reads CompanyDifferentiatorFieldList from it and
        /// indexes entries 0 and 1, so that array must be set with at least two entries before a
        /// company search runs.
        /// </summary>
        public static CytefenConnectSettings Instance { get; } = new CytefenConnectSettings();

        /// <summary>
        /// Private, so that no second settings object can hold values apart from the one the
        /// context exposes.
        /// </summary>
        private CytefenConnectSettings()
        {
        }

        public string AdminsettingsXml { get; set; }

        public string UsersettingsXml { get; set; }

        public string DefaultValuesXML { get; set; }

        public string FileAssociationsXML { get; set; }

        public string DictionaryContactMetadata { get; set; }

        public string DictionaryCompanyMetadata { get; set; }

        public string SettingMailSuffix { get; set; }

        public string SettingSuffixText { get; set; }

        public string SettingContactDatastore { get; set; }

        public string SettingSPContactListUrl { get; set; }

        public string EmailNoSubjectFileName { get; set; }

        public string CaseNavigateUrl { get; set; }

        public string TimeFormatSetting { get; set; }

        public string SentMailXmlUploadVersionSupport { get; set; }

        /// <summary>
        /// Field name at index 0 and field value at index 1, used to search companies.
        /// </summary>
        public string[] CompanyDifferentiatorFieldList { get; set; }

        /// <summary>
        /// Null until assigned, so readers get no empty list by default.
        /// </summary>
        public List<string> ExcludedDomainNames { get; set; }

        public List<string> CaseRegularExpressions { get; set; }

        public List<string> CaseSites { get; set; }

        public List<string> CaseSitesUrls { get; set; }

        public int SettingNoOfSuggestions { get; set; }

        public int SettingContactFolderRetryCounter { get; set; }

        public int SettingContactFolderRetryTimeOut { get; set; }

        public int SettingDocLinkUpdateDelay { get; set; }

        public int MaxAllowedUserMentions { get; set; }

        public int DragFileCount { get; set; }

        public bool SettingUploadAttachments { get; set; }

        public bool LinkDocAttachments { get; set; }

        public bool ShowDialogToAddMissingContact { get; set; }

        public bool ShowExportValue { get; set; }

        public bool ShowMultiplecompany { get; set; }

        public bool ShowTeams { get; set; }

        public bool IsShowTeamsSet { get; set; }

        public bool CheckInternetConnectivity { get; set; }

        public bool SentMailXmlUploadToMultiCompany { get; set; }

        public bool FirstQueueAsDefaultForCase { get; set; }
    }
}
