using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.Restful.Shenanigans.Information.File;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// The content of a library file. A set content is uploaded when the item is saved, never sent
    /// as a field value; the content of a saved file is downloaded when it is first asked for.
    /// </summary>
    internal class FileContentFieldValue : BaseListFieldValue
    {
        private byte[] _downloadedContent;

        public FileContentFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        /// <summary>
        /// The content set and not yet saved, or null.
        /// </summary>
        internal byte[] ContentToUpload => CurrentValue as byte[];

        public override async Task<object> GetValue()
        {
            if (CurrentValue != null || Item.Id <= 0)
                return CurrentValue;

            if (_downloadedContent == null)
            {
                var fileInformation = await FileOperationProvider
                    .GetOrCreateFileOperationProviderForClientProvider(Item.MyHandler.HttpClientProvider)
                    .GetFileInformationAsync(Item.ItemLocationInformation.LocationUrl, Item.MyHandler.Logger)
                    .ConfigureAwait(false);
                _downloadedContent = await Item.MyHandler.DownloadFileInternal(fileInformation).ConfigureAwait(false);
            }

            return _downloadedContent;
        }

        public override async Task<object> GetDisplayValue() => await GetValue().ConfigureAwait(false);

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row) => null;

        /// <summary>
        /// Takes the bytes, or a stream that is read to its end.
        /// </summary>
        protected override object ConvertSetValue(object value)
        {
            if (value is Stream stream)
            {
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }

            return value;
        }
    }
}
