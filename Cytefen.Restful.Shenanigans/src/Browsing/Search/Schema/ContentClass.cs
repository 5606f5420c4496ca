/*
 * Collects content class strings as compile-time constants. Most come in pairs: a list constant
 * and the list item constant for the same kind. StsWeb, StsSite and StsDocument stand alone. Being
 * const, each value is inlined wherever it is used.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Search.Schema
{
    internal class ContentClass
    {
        /// <summary>
        /// Each member name is its value with the underscores removed, apart from casing. STS
        /// becomes Sts, and XMLForm becomes XmlForm.
        /// </summary>
        public const string StsWeb = "STS_Web";
        public const string StsSite = "STS_Site";
        /// <summary>
        /// The numeric suffix is part of the value, and the matching list item constant carries the
        /// same suffix.
        /// </summary>
        public const string StsList850 = "STS_List_850";
        public const string StsListItem850 = "STS_ListItem_850";
        public const string StsListDocumentLibrary = "STS_List_DocumentLibrary";
        public const string StsListItemDocumentLibrary = "STS_ListItem_DocumentLibrary";
        /// <summary>
        /// The MySite document library values are separate from the plain DocumentLibrary ones. A
        /// match on one does not cover the other.
        /// </summary>
        public const string StsListMySiteDocumentLibrary = "STS_List_MySiteDocumentLibrary";
        public const string StsListItemMySiteDocumentLibrary = "STS_ListItem_MySiteDocumentLibrary";
        public const string StsDocument = "STS_Document";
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
        /// The value spells XMLForm in capitals while the member name uses XmlForm. An exact
        /// comparison must follow the value's casing.
        /// </summary>
        public const string StsListXmlForm = "STS_List_XMLForm";
        public const string StsListItemXmlForm = "STS_ListItem_XMLForm";
    }
}
