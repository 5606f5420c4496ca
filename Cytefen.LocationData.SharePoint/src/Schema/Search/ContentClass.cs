/*
 * Lists content class strings in SharePoint's STS_ naming form, paired so that each list kind has
 * one constant for the list and one for the items in it. Unlike BuiltInFieldNames, the values are
 * literals, because the identifiers drop the underscores that the strings need.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    /// <summary>
    /// Internal by default and made only of constants; nothing here is computed at run time.
    /// </summary>
    class ContentClass
    {
        #region Constant Fields
        /// <summary>
        /// The web and site scopes stand alone, without a ListItem partner.
        /// </summary>
        public const string StsWeb = "STS_Web";
        public const string StsSite = "STS_Site";
        /// <summary>
        /// The digits are part of the literal, so the identifier keeps them to stay tied to the
        /// exact string.
        /// </summary>
        public const string StsList850 = "STS_List_850";
        public const string StsListItem850 = "STS_ListItem_850";
        public const string StsListDocumentLibrary = "STS_List_DocumentLibrary";
        public const string StsListItemDocumentLibrary = "STS_ListItem_DocumentLibrary";
        public const string StsListMySiteDocumentLibrary = "STS_List_MySiteDocumentLibrary";
        public const string StsListItemMySiteDocumentLibrary = "STS_ListItem_MySiteDocumentLibrary";
        public const string StsDocument = "STS_Document";

        /// <summary>
        /// From here on, each STS_List_ constant is followed directly by its STS_ListItem_
        /// counterpart with the same suffix.
        /// </summary>
        public const string StsListGenericList = "STS_List_GenericList";
        public const string StsListItemGenericList = "STS_ListItem_GenericList";
        public const string StsListLinks = "STS_List_Links";
        public const string StsListItemLinks = "STS_ListItem_Links";
        public const string StsListTasks = "STS_List_Tasks";
        public const string StsListItemTasks = "STS_ListItem_Tasks";
        public const string StsListEvents = "STS_List_Events";
        public const string StsListItemEvents = "STS_ListItem_Events";
        public const string StsListAnnouncements = "STS_List_Announcements";
        public const string StsListItemAnnouncements = "STS_ListItem_Announcements";
        public const string StsListContacts = "STS_List_Contacts";
        public const string StsListItemContacts = "STS_ListItem_Contacts";
        public const string StsListDiscussionBoard = "STS_List_DiscussionBoard";
        public const string StsListItemDiscussionBoard = "STS_ListItem_DiscussionBoard";
        public const string StsListIssueTracking = "STS_List_IssueTracking";
        public const string StsListItemIssueTracking = "STS_ListItem_IssueTracking";
        public const string StsListGanttTasks = "STS_List_GanttTasks";
        public const string StsListItemGanttTasks = "STS_ListItem_GanttTasks";
        public const string StsListSurvey = "STS_List_Survey";
        public const string StsListItemSurvey = "STS_ListItem_Survey";
        public const string StsListPictureLibrary = "STS_List_PictureLibrary";
        public const string StsListItemPictureLibrary = "STS_ListItem_PictureLibrary";
        public const string StsListWebPageLibrary = "STS_List_WebPageLibrary";
        public const string StsListItemWebPageLibrary = "STS_ListItem_WebPageLibrary";
        /// <summary>
        /// The string uses upper-case "XMLForm" while the identifier is spelled Xml, so the value
        /// can't be rebuilt from the identifier name.
        /// </summary>
        public const string StsListXmlForm = "STS_List_XMLForm";
        public const string StsListItemXmlForm = "STS_ListItem_XMLForm";
        #endregion
    }
}
