using Cytefen.HttpClients;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Operations
{
    
    /// <summary>
    /// Internal class for building basic WebInformation XML Queries
    /// </summary>
    /// <param name="clientProvider">http client provider</param>
    internal class WebQueryOperation : EntityBaseQuery<WebInformation>
    {
        public WebQueryOperation(CytefenHttpClientProvider clientProvider) :
            base(clientProvider, "_api/web/webinfos")
        {
        }

        protected override WebInformation ProcessItem(XElement element)
        {
            // This returns whatever the factory gives, null included.
            return WebInformation.RestXmlFactory.CreateWebInformation(element);
        }
    }
}
