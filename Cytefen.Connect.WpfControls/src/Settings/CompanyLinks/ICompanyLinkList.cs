/*
 * Holds company links parsed from XML text, where Load takes an optional OneDrive URL that
 * defaults to null; Add and Remove return strings and GenerateXml returns XML for the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    public interface ICompanyLinkList : IEnumerable<ICompanyLink>
    {
        List<ICompanyLink> CompanyLinks { get; set; }
        void Load(string companyLinksXml,string oneDriveUrl = null);
        string Add(ICompanyLink companyLink);
        string Remove(ICompanyLink companyLink);
        string GenerateXml();
        new IEnumerator<ICompanyLink> GetEnumerator();
    }
}
