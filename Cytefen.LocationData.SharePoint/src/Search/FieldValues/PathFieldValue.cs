/*
 * Produces the location shown for a search result, which is normally its Path. For document items
 * whose Path points at a list display form, it substitutes the unescaped DefaultEncodingUrl so the
 * value names the file itself. The result is computed once in the constructor and shared by value
 * and display value, and setting is not supported.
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
    class PathFieldValue : IFieldValue, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly SharePointSearchBaseItem _item;
        private const string UnHandledFileType = "/DispForm.aspx?ID=";

        private object _displayValue;
        private object _value;
        public PathFieldValue(IField field, SharePointSearchBaseItem item)
        {
            _item = item;
            Field = field;
            ReadValuesFromItem();
        }
        public void ReadValuesFromItem()
        {
            string strPath = _item.SourceItem.Path;
            string strContentClass = _item.SourceItem.ContentClass;
            // Only these document content classes get the substitution. The same set of classes
            // takes the extension branch in DocIconTypeFieldValue.
            if (strContentClass == "STS_ListItem_WebPageLibrary" ||
                strContentClass == "STS_ListItem_DocumentLibrary" ||
                strContentClass == "STS_ListItem_MySiteDocumentLibrary" ||
                strContentClass == "STS_Document")
            {
                // Both conditions are needed. The fragment must occur after position 0, and a
                // blank DefaultEncodingUrl would otherwise replace a usable path with nothing.
                if (strPath.IndexOf(UnHandledFileType, StringComparison.CurrentCultureIgnoreCase) > 0 &&
                    !string.IsNullOrWhiteSpace(_item.SourceItem.DefaultEncodingUrl))
                {
                    // Percent escapes are decoded for display, so "Plan%20A.docx" becomes "Plan
                    // A.docx".
                    strPath = Uri.UnescapeDataString(_item.SourceItem.DefaultEncodingUrl);
                }
            }
            _value = _displayValue = strPath;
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
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
