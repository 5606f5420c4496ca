namespace Cytefen.Connect.Context
{
    /// <summary>
    /// Process-wide state of the signed-in user and the company they are connected to. Filled
    /// during start-up (mail address from sign-in, customer and user ids from the licence check)
    /// and read by the controllers when they build cache paths and API calls.
    /// </summary>
    public class CytefenConnectContext
    {
        public static CytefenConnectContext Instance { get; } = new CytefenConnectContext();

        private CytefenConnectContext()
        {
        }

        /// <summary>
        /// Mail address of the signed-in account (Graph /me).
        /// </summary>
        public string UserEmailId { get; set; }

        /// <summary>
        /// Mail address of the Outlook profile, which may differ from the signed-in account.
        /// </summary>
        public string CurrentOutlookEmail { get; set; }

        public string CurrentUserName { get; set; }

        /// <summary>
        /// Licence user id.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Formatted customer id ("I" and seven digits), used in cache file names and settings
        /// calls.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Numeric id of the connected company, sent as X-CUSTID.
        /// </summary>
        public int ConnectedCompanyId { get; set; }

        public string ConnectedCompany { get; set; }

        /// <summary>
        /// Root URL of the tenant's SharePoint.
        /// </summary>
        public string TenantUrl { get; set; }

        /// <summary>
        /// Response code of the last licence check.
        /// </summary>
        public int LicenseReasonCode { get; set; }

        public bool IsAdmin { get; set; }

        public bool IsAdminModeEnabled { get; set; }

        public bool IsTermsAccepted { get; set; }

        public string CurrentCulture { get; set; }

        public string DictionaryContactMetadata { get; set; }

        /// <summary>
        /// The Outlook application the add-in runs in; set by the add-in at start-up.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Application GlobalOutlook { get; set; }

        /// <summary>
        /// The user's Outlook folders that logged mails are moved to.
        /// </summary>
        public UserInfo UserInfo { get; set; }

        /// <summary>
        /// The settings read from the server; the same object as CytefenConnectSettings.Instance,
        /// so a value set through either is read through both.
        /// </summary>
        public CytefenConnectSettings Settings => CytefenConnectSettings.Instance;
    }
}
