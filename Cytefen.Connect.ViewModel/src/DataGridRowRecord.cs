using System.Collections.Generic;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// One row of the explorer grid: the display values in column order (the grid binds Field[i])
    /// and the row of the list page it was rendered from.
    /// </summary>
    public class DataGridRowRecord
    {
        public List<object> Field { get; } = new List<object>();

        public DictionaryValue DictionaryValue { get; set; }
    }
}
