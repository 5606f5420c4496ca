/*
 * Interface for one field's value on an item, tied to its IField schema; reads, display formatting
 * and writes are all asynchronous.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Fields
{
    public interface IFieldValue : INotifyPropertyChanged
    {
        [NotNull]
        IField Field { get; }

        /// <summary>
        /// The display form is separate from the raw value returned by GetValue.
        /// </summary>
        [NotNull]
        Task<object> GetDisplayValue();

        [NotNull]
        Task SetValue(object value);

        [NotNull]
        Task<object> GetValue();
    }
}
