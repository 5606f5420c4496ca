/*
 * Keeps the company links of one settings value in memory and converts them to and from XML. Load
 * clears the list, builds one CompanyLink per CompanyLink element and can append a OneDrive entry,
 * each link getting this list as its owner. Add and Remove change the list in place and return the
 * whole list re-serialized by GenerateXml, a complete document rather than a change. A missing
 * attribute loads as an empty string and an empty value is left out on save, so missing and empty
 * round-trip alike.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;

namespace Cytefen.Connect.ViewModel.CompanyLinks
{
    /// <summary>
    /// The company links of the "CompanyLinks" setting. Load reads its XML, Add and Remove change
    /// the list and return the XML to save back:
    /// &lt;CompanyLinks&gt;&lt;CompanyLink Id Title Icon Type ShowSitesType ...&gt;&lt;Location/&gt;&lt;Settings/&gt;&lt;/CompanyLink&gt;...&lt;/CompanyLinks&gt;
    /// </summary>
    public class CompanyLinkList : ICompanyLinkList
    {
        /// <summary>
        /// Names without an XML namespace; MyLinkList reuses them for its entries' attributes and
        /// children, so renaming one changes both formats.
        /// </summary>
        public static class CompanyLinkNames
        {
            public static readonly XName CompanyLinks = "CompanyLinks";
            public static readonly XName CompanyLink = "CompanyLink";
            public static readonly XName Location = "Location";
            public static readonly XName Settings = "Settings";
            public static readonly XName Id = "Id";
            public static readonly XName Title = "Title";
            public static readonly XName Title2 = "Title2";
            public static readonly XName Icon = "Icon";
            public static readonly XName Type = "Type";
            public static readonly XName ShowSitesType = "ShowSitesType";
            public static readonly XName CollectionName = "CollectionName";
            public static readonly XName CytefenModule = "CytefenModule";
            public static readonly XName CytefenModuleName = "CytefenModuleName";
            public static readonly XName InstallationLanguage = "InstallationLanguage";
        }

        /// <summary>
        /// Load assigns a new instance, so a reference taken to the old list keeps the previous
        /// links.
        /// </summary>
        public List<ICompanyLink> CompanyLinks { get; set; } = new List<ICompanyLink>();

        /// <summary>
        /// Replaces the list by the links in the XML. A OneDrive URL, when given, is added as one
        /// more link of the OneDrive type.
        /// </summary>
        public void Load(string companyLinksXml, string oneDriveUrl = null)
        {
            // Reset before parsing, so when XElement.Parse throws on malformed XML the caller is
            // left with an empty list, not the previous links.
            CompanyLinks = new List<ICompanyLink>();

            // Null for null or whitespace input, which leaves only a possible OneDrive entry.
            var root = LinkXml.ParseList(companyLinksXml);
            if (root != null)
            {
                // Matches CompanyLink elements at any depth and also the root itself, so a bare
                // CompanyLink element loads as one link; other elements are ignored.
                foreach (var element in root.DescendantsAndSelf(CompanyLinkNames.CompanyLink))
                {
                    var companyLink = new CompanyLink(
                        LinkXml.Attribute(element, CompanyLinkNames.Title),
                        LinkXml.Attribute(element, CompanyLinkNames.Icon),
                        element.Element(CompanyLinkNames.Location),
                        element.Element(CompanyLinkNames.Settings),
                        LinkXml.Attribute(element, CompanyLinkNames.Type),
                        this,
                        LinkXml.Attribute(element, CompanyLinkNames.Id),
                        LinkXml.Attribute(element, CompanyLinkNames.ShowSitesType),
                        LinkXml.Attribute(element, CompanyLinkNames.InstallationLanguage),
                        LinkXml.Attribute(element, CompanyLinkNames.CytefenModule),
                        LinkXml.Attribute(element, CompanyLinkNames.CollectionName),
                        LinkXml.Attribute(element, CompanyLinkNames.CytefenModuleName))
                    {
                        Title2 = LinkXml.Attribute(element, CompanyLinkNames.Title2)
                    };
                    CompanyLinks.Add(companyLink);
                }
            }

            if (!string.IsNullOrEmpty(oneDriveUrl))
            {
                // Appended after the parsed links, with the URL as Id and a Location holding only
                // LocationUrl; GenerateXml writes it like any stored link.
                CompanyLinks.Add(new CompanyLink("OneDrive", "sp_onedrive", LinkXml.CreateLocation(oneDriveUrl), null, CompanyLinkTypes.SharePoint, this,
                                                 oneDriveUrl, ShowSitesTypes.OneDrive, string.Empty, string.Empty, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// No duplicate check: adding the same link twice writes two identical CompanyLink
        /// elements.
        /// </summary>
        public string Add(ICompanyLink companyLink)
        {
            CompanyLinks.Add(companyLink);
            return GenerateXml();
        }

        /// <summary>
        /// Drops only the first entry equal to the argument; with no match the list is unchanged
        /// and the XML is still returned.
        /// </summary>
        public string Remove(ICompanyLink companyLink)
        {
            CompanyLinks.Remove(companyLink);
            return GenerateXml();
        }

        /// <summary>
        /// Attributes go out in a fixed order, Id first and InstallationLanguage last, followed by
        /// Location and then Settings. With no links the result is &lt;CompanyLinks /&gt;, which
        /// Load turns back into an empty list.
        /// </summary>
        public string GenerateXml()
        {
            var root = new XElement(CompanyLinkNames.CompanyLinks);
            foreach (var companyLink in CompanyLinks)
            {
                var element = new XElement(CompanyLinkNames.CompanyLink);
                LinkXml.SetAttribute(element, CompanyLinkNames.Id, companyLink.Id);
                LinkXml.SetAttribute(element, CompanyLinkNames.Title, companyLink.Title);
                LinkXml.SetAttribute(element, CompanyLinkNames.Title2, companyLink.Title2);
                LinkXml.SetAttribute(element, CompanyLinkNames.Icon, companyLink.Icon);
                LinkXml.SetAttribute(element, CompanyLinkNames.Type, companyLink.Type);
                LinkXml.SetAttribute(element, CompanyLinkNames.ShowSitesType, companyLink.ShowSitesType);
                LinkXml.SetAttribute(element, CompanyLinkNames.CollectionName, companyLink.CollectionName);
                LinkXml.SetAttribute(element, CompanyLinkNames.CytefenModule, companyLink.CytefenModule);
                LinkXml.SetAttribute(element, CompanyLinkNames.CytefenModuleName, companyLink.CytefenModuleName);
                LinkXml.SetAttribute(element, CompanyLinkNames.InstallationLanguage, companyLink.InstallationLanguage);
                if (companyLink.Location != null)
                {
                    // The copy leaves the link's own element where it is; it keeps its own name,
                    // while Load reads back only a child named Location.
                    element.Add(new XElement(companyLink.Location));
                }

                if (companyLink.Settings != null)
                {
                    // Kept under the Settings name whatever the element was built as.
                    element.Add(new XElement(CompanyLinkNames.Settings, companyLink.Settings.Attributes(), companyLink.Settings.Nodes()));
                }

                root.Add(element);
            }

            // One line without indentation, not wrapped in quotes; ParseList accepts it as is.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Calling Add or Remove during a foreach throws InvalidOperationException; Load swaps in a
        /// new list, so a running enumeration continues over the old links.
        /// </summary>
        public IEnumerator<ICompanyLink> GetEnumerator() => CompanyLinks.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
