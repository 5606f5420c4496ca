using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    /// <summary>
    /// Files a mail or attachment into a SharePoint folder for the add-in's upload (EmailController):
    /// creates the item, sets its name and content and the default metadata computed from the mail
    /// (DefaultValuesController), and saves it.
    /// </summary>
    public static class FileController
    {
        /// <summary>
        /// Saves <paramref name="fileContent"/> as <paramref name="fileName"/> in the folder and returns the
        /// saved item. The errors of the location layer (file exists, folder path too long, HTTP errors)
        /// reach the caller.
        /// </summary>
        public static async Task<IContainerLocationItem> UploadAsync(string folderUrl, string fileName, byte[] fileContent, bool overWrite, bool isCase, DefaultValuesContext defaultValuesContext)
        {
            var locationInformation = new SharePointLocationInformation(folderUrl);
            var folder = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation).GetContainerLocation(locationInformation).ConfigureAwait(false);
            var fileItem = await folder.CreateHandlerItem().ConfigureAwait(false);

            var fileNameField = fileItem.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "File");
            var fileContentField = fileItem.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "FileContent");
            if (fileNameField != null && fileContentField != null)
            {
                await fileNameField.SetValue(fileName).ConfigureAwait(false);
                await fileContentField.SetValue(fileContent).ConfigureAwait(false);
            }

            if (defaultValuesContext != null)
            {
                // Only fields the folder's items have and may write get a default; a null default leaves
                // the field as the library sets it.
                Dictionary<string, object> defaultValues = await DefaultValuesController.GetDefaultValuesAsync(defaultValuesContext).ConfigureAwait(false);
                foreach (var defaultValue in defaultValues)
                {
                    if (defaultValue.Value != null
                        && fileItem.FieldValues.TryGetValue(defaultValue.Key, out IFieldValue fieldValue)
                        && !fieldValue.Field.ReadOnly)
                    {
                        await fieldValue.SetValue(defaultValue.Value).ConfigureAwait(false);
                    }
                }
            }

            await fileItem.SaveHandlerItem(overWrite).ConfigureAwait(false);
            return fileItem;
        }

        /// <summary>
        /// The editable fields of an item, as the metadata views show them.
        /// </summary>
        public static Task<List<IField>> ConvertFieldValuesAsync(List<IFieldValue> allFields)
        {
            return Cytefen.Connect.Controllers.Controllers.FileController.ConvertFieldValuesAsync(allFields);
        }
    }
}
