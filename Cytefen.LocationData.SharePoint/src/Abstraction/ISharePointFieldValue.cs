/*
 * Contract for a SharePoint field value that raises property change notifications, loads itself
 * from an item, and reports what it would write back.
 */
using System.ComponentModel;
using Cytefen.LocationData.Abstraction.Fields;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Abstraction
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal interface ISharePointFieldValue : IFieldValue, INotifyPropertyChanged
    {
        void ReadValuesFromItem();

        /// <summary>
        /// Writability is returned apart from the value, so a null Value does not by itself mean
        /// the field cannot be written.
        /// </summary>
        [UsedImplicitly]
        (bool CanBeWritten, object Value) GetSharePointWritableValue();
    }
}
