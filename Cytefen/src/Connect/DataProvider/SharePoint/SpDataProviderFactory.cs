/*
 * Creates the SharePoint provider and parser from one clients provider that is required at
 * construction. GetDataProvider wires in whatever parser it is given. Each GetLocationParser call
 * returns a new SpLocationParser, whose client field is set per Parse call, so separate instances
 * keep that state apart.
 */
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.DataProvider.Base;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.DataProvider.SharePoint
{
    public class SpDataProviderFactory : DataProviderFactory
    {
        private readonly ICytefenConnectHttpClientsProvider _clientsProvider;

        public SpDataProviderFactory(ICytefenConnectHttpClientsProvider clientsProvider)
        {
            Guard.IsNotNull(clientsProvider, nameof(clientsProvider));

            this._clientsProvider = clientsProvider;
        }

        public override IDataProvider GetDataProvider(ILocationParser locationParser)
        {
            return new SpDataProvider(_clientsProvider, locationParser);
        }

        public override ILocationParser GetLocationParser()
        {
            return new SpLocationParser();
        }
    }
}
