using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query
{
    public class QueryOptions
    {
        /// <summary>
        /// The maximum number of entities returned in the resultset where not unlimited.
        /// </summary>
        public int? RowLimit { get; set; }

        /// <summary>
        /// The scope of the view filter.
        /// </summary>
        public string ViewScope { get; set; }

        /// <summary>
        /// Null when no view is given. ViewScope above is a plain string, not the ViewScope enum.
        /// </summary>
        public IView View { get; set; } = null;
    }
}
