/*
 * Carries the flat fields of one people picker result, read from SharePoint's JSON, with its extra
 * attributes held in the nested EntityData class.
 */
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.User
{
    /// <summary>
    /// One entity of a people picker search (ClientPeoplePickerSearchUser), as SharePoint sends it in JSON.
    /// </summary>
    [PublicAPI]
    internal class SiteUserSearchItem
    {
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public bool IsResolved { get; set; }
        public string Description { get; set; }
        public string EntityType { get; set; }
        public string ProviderName { get; set; }
        public string ProviderDisplayName { get; set; }
        /// <summary>
        /// Can be absent from a result, so check it for null before reading Email or any other
        /// value in it.
        /// </summary>
        [CanBeNull]
        public SiteUserSearchItemEntityData EntityData { get; set; }

        internal class SiteUserSearchItemEntityData
        {
            /// <summary>
            /// Like the other EntityData values, this is plain text with no format checks.
            /// </summary>
            public string Email { get; set; }
            public string ObjectId { get; set; }
            public string MobilePhone { get; set; }
            public string OtherMails { get; set; }
            public string Department { get; set; }
        }
    }
}
