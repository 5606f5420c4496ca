/*
 * Describes one refiner group: its type, a label with its count, a checked state, its refiner
 * entries and its name.
 */
namespace Cytefen.Connect.WpfControls.RefinerOptions
{
    using Cytefen.LocationData.Abstraction.Search;
    using System.Collections.Generic;

    public interface IRefinerData
    {
        string Type { get; set; }
        string TypeWithCount { get; set; }
        bool IsChecked { get; set; }
        IReadOnlyList<IRefinerEntry> Refiners { get; set; }
        string RefinerName { get; set; }
    }
}
