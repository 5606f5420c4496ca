using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.SharePoint.Site
{
    /// <summary>
    /// Sites and their sub-sites are only read here: creating, deleting and saving are not among
    /// the site handler's supported functions and throw NotSupportedException.
    /// </summary>
    internal partial class SharePointSiteHandler
    {
        public Task<IContainerLocation> CreateContainer(IContainerLocation parentContainer = null)
        {
            throw new NotSupportedException();
        }

        public Task<IContainerLocationItem> CreateItem(IContainerLocation parentContainer = null)
        {
            throw new NotSupportedException();
        }

        public Task Delete(IHandlerItem item)
        {
            throw new NotSupportedException();
        }

        public Task Save(IHandlerItem item, bool overWrite = false)
        {
            throw new NotSupportedException();
        }
    }
}
