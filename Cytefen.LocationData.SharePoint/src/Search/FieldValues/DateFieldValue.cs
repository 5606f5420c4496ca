/*
 * Turns one search-result property, found by the field's internal name, into a read-only DateTime
 * field value that is parsed once in the constructor. Value and display value are the same boxed
 * DateTime, or null when the property is missing or its text does not parse.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Search.FieldValues
{
    class DateFieldValue : IFieldValue, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly SharePointSearchBaseItem _item;
        private object _displayValue;
        private object _value;
        public DateFieldValue(IField field, SharePointSearchBaseItem item)
        {
            _item = item;
            Field = field;
            ReadValuesFromItem();
        }
        public void ReadValuesFromItem()
        {
            DateTime dtVal;
            if (_item.SourceItem.Properties.ContainsKey(Field.InternalName))
            {
                // DateTime.TryParse reads the text using the current culture's formats, so the
                // same string can parse differently, or fail, on machines with different regional
                // settings.
                if (DateTime.TryParse(_item.SourceItem.Properties[Field.InternalName].Value, out dtVal))
                {
                    _value = _displayValue = dtVal;
                }
            }

        }

        public IField Field { get; }

        public Task<object> GetDisplayValue()
        {
            return Task.FromResult(_displayValue);
        }

        public Task SetValue(object value)
        {
            // Read-only: any attempt to set a value throws.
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
            // Raises PropertyChanged for the given name, which defaults to the calling member's
            // name.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
