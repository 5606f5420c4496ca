using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Value of one field of a list item, read from the item's row (RenderListDataAsStream JSON).
    /// A set value counts as modified until the item is read again, and only modified values are
    /// written back when the item is saved.
    /// </summary>
    internal abstract class BaseListFieldValue : ISharePointFieldValue
    {
        protected readonly SharePointBaseListItem Item;

        private object _value;
        private bool _isModified;
        private bool _valueFound;

        protected BaseListFieldValue([NotNull] ISharePointField field, [NotNull] SharePointBaseListItem item)
        {
            Field = field ?? throw new ArgumentNullException(nameof(field));
            Item = item ?? throw new ArgumentNullException(nameof(item));
        }

        public IField Field { get; }

        protected ISharePointField SharePointField => (ISharePointField)Field;

        /// <summary>
        /// The value held now, without reading the item.
        /// </summary>
        protected object CurrentValue => _value;

        /// <summary>
        /// Reading again drops a value set but not saved.
        /// </summary>
        public void ReadValuesFromItem()
        {
            var metadata = Item.SourceItem?.Metadata;
            _valueFound = metadata != null && metadata.ContainsKey(Field.InternalName);
            _value = _valueFound ? ConvertRawValue(metadata[Field.InternalName], metadata) : null;
            _isModified = false;
        }

        /// <summary>
        /// A row holds the fields its view asked for; a field missing from it is read from the
        /// complete item once, before its value is handed out.
        /// </summary>
        protected async Task EnsureItemValueLoaded()
        {
            if (_valueFound || _isModified || Item.Id <= 0 || Item.IsCompleteItemRead)
                return;

            await Item.ReadCompleteItemAndUpdateSourceItemCachedAsync().ConfigureAwait(false);
            ReadValuesFromItem();
        }

        public virtual async Task<object> GetValue()
        {
            await EnsureItemValueLoaded().ConfigureAwait(false);
            return _value;
        }

        public virtual async Task<object> GetDisplayValue()
        {
            await EnsureItemValueLoaded().ConfigureAwait(false);
            return ToDisplayValue(_value);
        }

        public virtual Task SetValue(object value)
        {
            _value = ConvertSetValue(value);
            _isModified = true;
            OnPropertyChanged("Value");
            return Task.CompletedTask;
        }

        public (bool CanBeWritten, object Value) GetSharePointWritableValue()
        {
            return (_isModified, ToWritableValue(_value));
        }

        /// <summary>
        /// The row's value for this field (a string, number, bool or JSON array), with the whole
        /// row for the typed companions some fields have, e.g. "Modified." or "Flag.value".
        /// </summary>
        protected abstract object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row);

        protected virtual object ConvertSetValue(object value) => value;

        protected virtual object ToDisplayValue(object value) => value;

        /// <summary>
        /// The value as the item update takes it (see the metadata coercers of the REST client).
        /// </summary>
        protected virtual object ToWritableValue(object value) => value;

        protected static string GetRowString(IReadOnlyDictionary<string, object> row, string key)
        {
            return row != null && row.TryGetValue(key, out var value) ? value?.ToString() : null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
