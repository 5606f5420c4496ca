/*
 * Provides read-only values for a web's fields, read from the source item cached on the web item.
 * Both getters call EnsureItemValueLoaded, which fetches the complete item only while SourceItem
 * is null and then fills _value through ReadValuesFromItem. DocIcon always maps to a fixed web
 * icon name. Every other field is read by reflection from the source item's property that has the
 * same name as the field's internal name. Neither SetValue nor GetSharePointWritableValue returns
 * a value; both throw.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Site.FieldValues
{
    internal class ReadOnlyWebFieldValue : ISharePointFieldValue
    {
        private const string WebIconName = "sp_web";
        private readonly SharePointWebItem _webItem;


        public ReadOnlyWebFieldValue(IField field, SharePointWebItem webItem)
        {
            _webItem = webItem;
            Field = field;
        }


        private object _value;
        private bool _ItemValueFound;

        protected async Task EnsureItemValueLoaded()
        {
            if (_ItemValueFound)
                return;
            if (_webItem.SourceItem == null) await _webItem.ReadCompleteItemAndUpdateSourceItemCachedAsync().ConfigureAwait(false);
            ReadValuesFromItem();
        }

        #region ISharePointFieldValue Implementation

        public IField Field { get; }

        public async Task<object> GetDisplayValue()
        {
            await EnsureItemValueLoaded().ConfigureAwait(false);
            return _value;
        }

        /// <summary>
        /// Writeable Values not available for ReadOnly Site Field Value's
        /// </summary>
        public Task SetValue(object value)
        {
            throw new NotImplementedException();
        }

        public async Task<object> GetValue()
        {
            await EnsureItemValueLoaded().ConfigureAwait(false);
            return _value;
        }

        public void ReadValuesFromItem()
        {
            // While no source item exists, the flag stays false and _value is not changed, so each
            // later getter call repeats the load attempt.
            if (!(_ItemValueFound = _webItem.SourceItem != null))
                return;

            if (Field.InternalName == "DocIcon")
            {
                _value = WebIconName;
            }
            else
            {
                // The guard above guarantees that SourceItem is non-null at this point. A field
                // name with no matching property leaves _value unchanged.
                var prop = _webItem.SourceItem.GetType().GetProperty(Field.InternalName);
                var val = prop?.GetValue(_webItem.SourceItem);
                if (prop != null)
                {
                    _value = val;
                }
            }

        }

        public (bool CanBeWritten, object Value) GetSharePointWritableValue()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
