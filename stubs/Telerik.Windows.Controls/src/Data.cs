// Stand-in for Telerik UI for WPF data types (Telerik.Windows.Data), written from this project's callers.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        IsNull,
        IsNotNull
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or
    }

    /// <summary>One sort rule of a grid: the items are ordered by it in the collection's order.</summary>
    public interface ISortDescriptor
    {
        ListSortDirection SortDirection { get; set; }
    }

    public class SortDescriptorCollection : ObservableCollection<ISortDescriptor>
    {
    }
}
