using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.Lists
{
    /// <summary>
    /// The basic list categories that constitute *all* SharePoint lists
    /// </summary>
    [PublicAPI]
    public enum ListBaseType
    {
        /// <summary>
        /// The numbers match the server's list base types; 2 has no member here.
        /// </summary>
        GenericList = 0, 

        DocumentLibrary = 1, 

        DiscussionBoard = 3,

        Survey = 4,

        Issue = 5
    }
}
