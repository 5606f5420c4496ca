/*
 * Turns one search-result property, looked up by the field's internal name, into a read-only
 * boolean field value. The constructor stores the item and field and then reads at once, so both
 * getters return what was parsed at that moment. A missing property or unparsable text leaves both
 * values null.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Search.FieldValues
{
    class BooleanFieldValue : IFieldValue, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly SharePointSearchBaseItem _item;
        private object _displayValue;
        private object _value;
        public BooleanFieldValue(IField field, SharePointSearchBaseItem item)
        {
            _item = item;
            Field = field;
            ReadValuesFromItem();
        }
        public void ReadValuesFromItem()
        {
            bool blnVal; 

            // An absent key is not an error: the values already held, null after construction,
            // stay as they are.
            if (_item.SourceItem.Properties.ContainsKey(Field.InternalName))
            {
                // bool.TryParse accepts only "true" or "false" in any letter case, so text such as
                // "1" or "yes" produces no value.
                if (bool.TryParse(_item.SourceItem.Properties[Field.InternalName].Value, out blnVal))
                {
                    _value = _displayValue = blnVal;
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
            // Values come only from the search result, so writing is not supported.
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
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
