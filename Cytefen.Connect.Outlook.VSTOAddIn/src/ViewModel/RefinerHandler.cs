using System.Collections.ObjectModel;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The refiner state of the open location: the location the refiners filter, the active
    /// filters and the refiner groups shown.
    /// </summary>
    public class RefinerHandler
    {
        public ILocationInformation FieldFilter { get; set; }

        public ObservableCollection<object> Filters { get; set; } = new ObservableCollection<object>();

        public ObservableCollection<RefinerDataViewModel> RefinerDataCollection { get; set; } = new ObservableCollection<RefinerDataViewModel>();

        /// <summary>
        /// Forgets the location and empties the filters and refiner groups.
        /// </summary>
        public void Clear()
        {
            FieldFilter = null;
            Filters.Clear();
            RefinerDataCollection.Clear();
        }
    }
}
