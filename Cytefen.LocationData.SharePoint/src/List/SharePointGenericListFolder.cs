/*
 * Represents a SharePoint list folder as a container and scope, reusing the base list item's
 * handler and location information and taking its title from the location URL.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Serialization;
using Cytefen.LocationData.SharePoint.LocationInfo;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List
{
    internal class SharePointGenericListFolder : SharePointBaseListItem, IContainerLocation, IScope
    {
        /** Public **/
        
        public SharePointGenericListFolder([NotNull] SharePointBaseListHandler handler, [NotNull] SharePointLocationInformation itemLocationInformation) : base(handler, itemLocationInformation)
        {
            
        }

        public ISerializer LocationInformationSerializer => MyHandler.LocationInformationSerializer;

        public Task<string> GetTitle()
        {
            // The title is the text after the last "/", so ".../Lists/Docs/Reports" yields
            // "Reports"; with no slash, -1 + 1 gives the whole URL, and a trailing slash yields an
            // empty string.
            return Task.FromResult(ItemLocationInformation.LocationUrl.Substring(ItemLocationInformation.LocationUrl.LastIndexOf("/", StringComparison.Ordinal) + 1));
        }
    }
}
