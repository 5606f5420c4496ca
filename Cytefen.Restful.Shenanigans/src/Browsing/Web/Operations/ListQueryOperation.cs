/*
 * Turns each Atom entry from the web's "_api/web/lists" endpoint into a ListBrowsingInformation.
 * The base class builds the request URL, handles paging and calls ProcessItem once per entry.
 */
using Cytefen.HttpClients;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Information.List;

using ListBrowsingInformation = Cytefen.Restful.Shenanigans.Browsing.Web.Objects.ListBrowsingInformation;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Operations
{
    
    /// <summary>
    /// Internal class for building basic ListBrowsingInformation XML Queries
    /// </summary>
    /// <param name="clientProvider">http client provider</param>
    internal class ListQueryOperation : EntityBaseQuery<ListBrowsingInformation>
    {
        public ListQueryOperation(CytefenHttpClientProvider clientProvider) : base(clientProvider,
            "_api/web/lists")
        {
        }

        protected override ListBrowsingInformation ProcessItem(XElement element)
        {
            // When the factory yields null this method returns null, and the base class keeps that
            // null in the page's Items rather than dropping it.
            var list = ListInformation.RestXmlFactory.CreateListInformationByType<ListInformation>(element);

            if (list == null)
            {
                return null;
            }

            var browsingInformation = new ListBrowsingInformation(list);

            return browsingInformation;
        }
    }
}
