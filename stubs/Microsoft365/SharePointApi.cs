// Stand-in for Microsoft 365: the SharePoint part (filled by its issue).
using System.Net;

namespace Microsoft365
{
    public sealed class SharePointApi
    {
        private readonly Tenant _tenant;

        public SharePointApi(Tenant tenant)
        {
            _tenant = tenant;
        }

        public void Handle(HttpListenerContext context)
        {
            Microsoft365Server.Write(context, 404, "text/plain", "not served");
        }
    }
}
