/*
 * Field value for lookup fields that can also fetch, asynchronously, the container its values come
 * from.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.Fields
{
    public interface ILookupFieldValue : IFieldValue, INotifyPropertyChanged
    {
        Task<IContainerLocation> GetLookupContainer();
    }
}
