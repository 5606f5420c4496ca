namespace Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation
{
    /// <summary>
    /// The different types of Cytefen Solutions
    /// </summary>
    public enum CytefenSolutionType
    {
        /// <summary>
        /// None is the zero value, so it is what an unset field holds. The order of the members
        /// sets their numbers, so add new ones at the end to keep stored values stable.
        /// </summary>
        None,
        
        /// <summary>
        /// Project Solution 
        /// </summary>
        Project,

        /// <summary>
        /// Contract Solution
        /// </summary>
        Contract,

        /// <summary>
        /// Meeting Solution
        /// </summary>
        Meeting,

        /// <summary>
        /// Document Center Solution
        /// </summary>
        DocumentCenter,

        /// <summary>
        /// Case Solution
        /// </summary>
        Case,

        /// <summary>
        /// Contact Solution
        /// </summary>
        Contact,

        /// <summary>
        /// The (company wide) locations master data list
        /// </summary>
        LocationList, 
        
        /// <summary>
        /// Generic Solution (other lists in the CytefenSite with no specific treatment)
        /// </summary>
        Generic,

        /// <summary>
        /// A site list whose web names no known Cytefen module
        /// </summary>
        Other,

        /// <summary>
        /// Case Solution whose case list is named in the web or site property bag
        /// </summary>
        CustomCase,

        /// <summary>
        /// Document Center Solution set up as a site list
        /// </summary>
        DocumentCenterLite
    }
}
