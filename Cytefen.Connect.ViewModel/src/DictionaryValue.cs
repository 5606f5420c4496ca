using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// One row of a list page: the location item whose field values (by internal name) the grid renders.
    /// </summary>
    public class DictionaryValue
    {
        public IFieldValuesItem FieldValueItem { get; set; }
    }
}
