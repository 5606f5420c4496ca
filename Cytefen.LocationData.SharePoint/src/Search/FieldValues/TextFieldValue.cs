/*
 * Exposes one search-result property, chosen by the field's internal name, as a read-only text
 * field value. It is read once in the constructor. Value and display value then hold the same
 * string, or null when the result lacks the property.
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
    class TextFieldValue : IFieldValue, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly SharePointSearchBaseItem _item;
        private object _displayValue;
        private object _value;
        public TextFieldValue(IField field, SharePointSearchBaseItem item)
        {
            _item = item;
            Field = field;
            ReadValuesFromItem();
        }
        public void ReadValuesFromItem()
        {
            // A missing key leaves both values as they were, null after construction, rather than
            // throwing.
            if (_item.SourceItem.Properties.ContainsKey(Field.InternalName))
            {
                SpKeyValue spItemKeyValue = _item.SourceItem.Properties[Field.InternalName];
                // The raw property text is used for both value and display value, without trimming
                // or formatting.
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
            // Raises PropertyChanged for the given property name, which defaults to the calling
            // member's name.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
