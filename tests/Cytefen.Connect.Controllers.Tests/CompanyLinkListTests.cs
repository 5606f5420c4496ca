/*
 * Round-trips a company link list through its XML. Load(xml, url) parses the stored CompanyLinks
 * and appends a OneDrive link built from the given URL. Removing that appended link returns what a
 * one-argument Load reads back into the single saved link. The test pins how the getter chains
 * under LocationInformationBuilder flatten into the link's pipe-joined lookup fields and
 * postfixes. It also pins that the Query element survives as its serialized XML.
 */
using System.Linq;
using Cytefen.Connect.ViewModel.CompanyLinks;
using Xunit;

namespace Cytefen.Connect.Controllers.Tests
{
    public class CompanyLinkListTests
    {
        [Fact]
        public void SavedLinkListsLoadBackWithTheirGettersAndQuery()
        {
            const string OneDrive = "https://contoso-my.sharepoint.com/personal/ann";
            var xml = "<CompanyLinks><CompanyLink Id='1' Title='Projects' Type='Linklist' ShowSitesType='Project list'>" +
                      "<Location Type='Folder'><LocationUrl>https://contoso.sharepoint.com/sites/p/Lists/Projects</LocationUrl></Location>" +
                      "<Settings><LocationInformationBuilder><Location><LocationUrl><Getters>" +
                      "<Getter Type='PostFix' Value='/Docs'><Getter Type='EnsureAbsoluteUrl' Authority='https://contoso.sharepoint.com'><Getter Type='FieldValue' Field='SiteUrl' /></Getter></Getter>" +
                      "<Getter Type='PostFix' Value='/Mail'><Getter Type='EnsureAbsoluteUrl' Authority='https://contoso.sharepoint.com'><Getter Type='FieldValue' Field='Site2' /></Getter></Getter>" +
                      "</Getters></LocationUrl></Location></LocationInformationBuilder><Query Status='Active' /></Settings>" +
                      "</CompanyLink></CompanyLinks>";

            var list = new CompanyLinkList();
            list.Load(xml, OneDrive);
            // The OneDrive link is appended after the links read from the XML, so it is the last
            // one.
            Assert.Equal(new[] { "Projects", "OneDrive" }, list.Select(l => l.Title));
            Assert.Equal(OneDrive, list.Last().Url);

            var saved = list.Remove(list.Last());
            var reloaded = new CompanyLinkList();
            reloaded.Load(saved);

            var link = Assert.Single(reloaded);
            Assert.Equal(("1", "Linklist", "Project list"), (link.Id, link.Type, link.ShowSitesType));
            Assert.Equal("https://contoso.sharepoint.com/sites/p/Lists/Projects", link.Url);
            // Each PostFix(EnsureAbsoluteUrl(FieldValue)) chain gives one entry. The FieldValue
            // fields join as "SiteUrl|Site2" and the PostFix values as "/Docs|/Mail", both in
            // document order.
            Assert.Equal("SiteUrl|Site2", link.LocationLookupField);
            Assert.Equal("/Docs|/Mail", link.PostFix);
            Assert.Equal("<Query Status=\"Active\" />", link.QueryXml);
        }
    }
}
