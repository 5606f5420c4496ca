/*
 * Describes one company link: title, URL, type, icons, location and settings XML, module and
 * language values, and a read-only back reference to its owning list.
 */
using System;
using System.Xml.Linq;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    public interface ICompanyLink
    {
        ICompanyLinkList CompanyLinkList { get; }
        XElement Location { get; set; }
        XElement Settings { get; set; }
        string Title { get; set; }
        string Url { get; set; }
        /// <summary>
        /// LocationLookupField, PostFix and QueryXml are get-only here but settable on
        /// INewCompanyLink.
        /// </summary>
        string LocationLookupField { get; }
        string PostFix { get; }
        string Icon { get; set; }
        string Type { get; set; }
        string Id { get; set; }
        string FolderIcon { get; }
        string FolderIconBig { get; set; }
        void Remove();
        string LogLocationPath { get; set; }
        string ShowSitesType { get; set; }
        string QueryXml { get; }
        string Title2 { get; set; }
        string CollectionName { get; set; }
        string CytefenModuleName { get; set; }
        string CytefenModule { get; set; }
        string InstallationLanguage { get; set; }
    }
}
