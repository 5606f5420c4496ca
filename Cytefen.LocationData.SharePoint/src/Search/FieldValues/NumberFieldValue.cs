/*
 * Exposes one search-result property, found by the field's internal name, as a read-only number
 * field value. The constructor reads it once, and both getters then return the same object. That
 * object stays null if the property is absent.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Search.FieldValues
{
    class NumberFieldValue : IFieldValue, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly SharePointSearchBaseItem _item;
        private object _displayValue;
        private object _value;
        public NumberFieldValue(IField field, SharePointSearchBaseItem item)
        {
            _item = item;
            Field = field;
            ReadValuesFromItem();
        }
        public void ReadValuesFromItem()
        {
            // A missing key leaves both values unchanged rather than throwing.
            if (_item.SourceItem.Properties.ContainsKey(Field.InternalName))
            {
                SpKeyValue spItemKeyValue = _item.SourceItem.Properties[Field.InternalName];
                // The property text is stored as it is, with no numeric conversion, so callers
                // receive a string such as "42" rather than a number.
                _value = _displayValue = spItemKeyValue.Value;
            }
        }

        public IField Field { get; }

        public Task<object> GetDisplayValue()
        {
            return Task.FromResult(_displayValue);
        }

        public Task SetValue(object value)
        {
            // Read-only: setting throws NotSupportedException.
            throw new NotSupportedException();
        }

        public Task<object> GetValue()
        {
            return Task.FromResult(_value);
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Raises PropertyChanged with the property name, which defaults to the calling
            // member's name.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
