/*
 * Describes one personal link with the members of ICompanyLink except Remove and Title2, pointing
 * back to an IMyLinkList instead of a company link list.
 */
using System;
using System.Xml.Linq;

namespace Cytefen.Connect.WpfControls.Settings.MyLinks
{
    public interface IMyLink
    {
        /// <summary>
        /// Get-only, so a link cannot be moved to another list through this interface.
        /// </summary>
        IMyLinkList MyLinkList { get; }
        XElement Location { get; set; }
        XElement Settings { get; set; }
        string Title { get; set; }
        string Url { get; set; }
        string LocationLookupField { get; }
        string PostFix { get; }
        string Icon { get; set; }
        string Type { get; set; }
        string Id { get; set; }
        string FolderIcon { get; }
        string FolderIconBig { get; set; }
        string LogLocationPath { get; set; }
        string ShowSitesType { get; set; }
        string QueryXml { get; }
        string InstallationLanguage { get; set; }
        string CytefenModule { get; set; }
        string CollectionName { get; set; }
        string CytefenModuleName { get; set; }
    }
}
