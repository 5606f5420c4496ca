/*
 * Keeps the user's own links in memory and converts them to and from XML shaped like company
 * links, except that the root is MyLinks and each entry is MyLink. Load clears the list, builds
 * one MyLink per MyLink element and can append a OneDrive entry. Remove changes the list and
 * returns the whole list re-serialized by GenerateXml. There is no Add here, and Title2 is neither
 * read nor written.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Connect.ViewModel.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;

namespace Cytefen.Connect.ViewModel.MyLinks
{
    /// <summary>
    /// The links of the "MyLinks" setting, in the same XML form as the company links but with
    /// MyLinks/MyLink elements.
    /// </summary>
    public class MyLinkList : IMyLinkList
    {
        /// <summary>
        /// Only the root and entry names differ; attributes and the Location and Settings children
        /// use CompanyLinkList.CompanyLinkNames.
        /// </summary>
        public static class MyLinkNames
        {
            public static readonly XName MyLinks = "MyLinks";
            public static readonly XName MyLink = "MyLink";
        }

        /// <summary>
        /// Private and replaced on every Load; outside code sees it only by enumerating this list.
        /// </summary>
        private List<IMyLink> _myLinks = new List<IMyLink>();

        /// <summary>
        /// Replaces the list by the links in the XML. A OneDrive URL, when given, is added as one
        /// more link of the OneDrive type.
        /// </summary>
        public void Load(string myLinksXml, string oneDriveUrl = null)
        {
            // Reset before parsing, so a failure in XElement.Parse leaves the list empty.
            _myLinks = new List<IMyLink>();

            var root = LinkXml.ParseList(myLinksXml);
            if (root != null)
            {
                // Matches MyLink elements at any depth and the root itself; CompanyLink elements
                // do not match, so company-links XML loads no entries here.
                foreach (var element in root.DescendantsAndSelf(MyLinkNames.MyLink))
                {
                    _myLinks.Add(new MyLink(
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.Title),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.Icon),
                        element.Element(CompanyLinkList.CompanyLinkNames.Location),
                        element.Element(CompanyLinkList.CompanyLinkNames.Settings),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.Type),
                        this,
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.Id),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.ShowSitesType),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.InstallationLanguage),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.CytefenModule),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.CollectionName),
                        LinkXml.Attribute(element, CompanyLinkList.CompanyLinkNames.CytefenModuleName)));
                }
            }

            if (!string.IsNullOrEmpty(oneDriveUrl))
            {
                // Appended last with the URL as Id; GenerateXml writes it like any stored link.
                _myLinks.Add(new MyLink("OneDrive", "sp_onedrive", LinkXml.CreateLocation(oneDriveUrl), null, CompanyLinkTypes.SharePoint, this,
                                        oneDriveUrl, ShowSitesTypes.OneDrive, string.Empty, string.Empty, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Removes only the first entry equal to the argument; with no match the list is unchanged
        /// and the XML is still returned.
        /// </summary>
        public string Remove(IMyLink myLink)
        {
            _myLinks.Remove(myLink);
            return GenerateXml();
        }

        /// <summary>
        /// SetAttribute skips empty values, so a link with only a Title gives &lt;MyLink
        /// Title="..." /&gt;, and no links give &lt;MyLinks /&gt;.
        /// </summary>
        public string GenerateXml()
        {
            var root = new XElement(MyLinkNames.MyLinks);
            foreach (var myLink in _myLinks)
            {
                var element = new XElement(MyLinkNames.MyLink);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.Id, myLink.Id);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.Title, myLink.Title);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.Icon, myLink.Icon);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.Type, myLink.Type);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.ShowSitesType, myLink.ShowSitesType);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.CollectionName, myLink.CollectionName);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.CytefenModule, myLink.CytefenModule);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.CytefenModuleName, myLink.CytefenModuleName);
                LinkXml.SetAttribute(element, CompanyLinkList.CompanyLinkNames.InstallationLanguage, myLink.InstallationLanguage);
                if (myLink.Location != null)
                {
                    // The copy keeps the element's own name, while Load reads back only a child
                    // named Location.
                    element.Add(new XElement(myLink.Location));
                }

                if (myLink.Settings != null)
                {
                    element.Add(new XElement(CompanyLinkList.CompanyLinkNames.Settings, myLink.Settings.Attributes(), myLink.Settings.Nodes()));
                }

                root.Add(element);
            }

            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Calling Remove during a foreach throws InvalidOperationException; Load swaps in a new
        /// list, so a running enumeration continues over the old links.
        /// </summary>
        public IEnumerator<IMyLink> GetEnumerator() => _myLinks.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
