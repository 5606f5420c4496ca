/*
 * Provides read-only values for a list's fields, read from the source item cached on the list's
 * root folder. GetValue and GetDisplayValue both call EnsureItemValueLoaded. That method loads the
 * complete item only when SourceItem is still null, then copies this field's value into _value
 * through ReadValuesFromItem. DocIcon becomes a prefixed icon name derived from the item's image
 * path, and any other field is read by reflection. Values cannot be written.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Site.FieldValues
{
    internal class ReadOnlyListFieldValue : ISharePointFieldValue
    {
        private readonly SharePointRootFolder _rootFolder;
        private const string ListIconNamePrefix = "sp_";

        public ReadOnlyListFieldValue(IField field, SharePointRootFolder rootFolder)
        {
            _rootFolder = rootFolder;
            Field = field;
        }

        private object _value;
        private bool _ItemValueFound;

        protected async Task EnsureItemValueLoaded()
        {
            if (_ItemValueFound)
                return;
            // The root folder owns the cached source item, so loading it once here also serves the
            // other field values that share the same folder.
            if (_rootFolder.SourceItem == null) await _rootFolder.ReadCompleteItemAndUpdateSourceItemCachedAsync().ConfigureAwait(false);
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
            // The flag is assigned and tested in one step. Without a source item, _value is left
            // as it is and the next getter call tries loading again.
            if (!(_ItemValueFound = _rootFolder.SourceItem != null))
                return;

            if (Field.InternalName == "DocIcon")
            {
                var documentFileName = string.Empty;
                if (_rootFolder.SourceItem.ImagePath?.Length > 0)
                    documentFileName = Path.GetFileNameWithoutExtension((_rootFolder.SourceItem.ImagePath ?? "").Split('?', '#')[0]);
                _value = $"{ListIconNamePrefix}{documentFileName}";
            }
            else
            {
                var prop = _rootFolder.SourceItem?.GetType()
                    .GetProperty(Field.InternalName);
                var val = prop?.GetValue(_rootFolder.SourceItem);
                // If no public property matches the internal name, the previous value is kept,
                // which is null at first.
                if (prop != null)
                {
                    _value = val;
                }
            }

        }

        /// <summary>
        /// This method does not trigger loading, so it returns null until one of the getters has
        /// run.
        /// </summary>
        public (bool CanBeWritten, object Value) GetSharePointWritableValue()
        {
            return (false, _value);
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
