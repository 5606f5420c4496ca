/*
 * Loads personal links from XML text; unlike ICompanyLinkList it has no Add and no exposed list.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.MyLinks
{
    public interface IMyLinkList : IEnumerable<IMyLink>
    {
        void Load(string myLinksXml, string oneDriveUrl = null);
        new IEnumerator<IMyLink> GetEnumerator();
        string Remove(IMyLink myLink);
        string GenerateXml();
    }
}
