/*
 * Abstract factory pairing a data provider with the location parser it uses.
 */
namespace Cytefen.Connect.DataProvider.Base
{
    public abstract class DataProviderFactory
    {
       public abstract IDataProvider GetDataProvider(ILocationParser locationParser);
       public abstract ILocationParser GetLocationParser();
    }
}
