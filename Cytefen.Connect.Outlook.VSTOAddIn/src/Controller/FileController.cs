using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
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
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Saves <paramref name="fileContent"/> as <paramref name="fileName"/> in the folder and returns the
        /// saved item. The errors of the location layer (file exists, folder path too long, HTTP errors)
        /// reach the caller, as does a folder whose items have no File and FileContent fields (a list).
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
            else
            {
                throw new InvalidOperationException($"{folderUrl} holds no files");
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

        /// <summary>
        /// The fields of a list view's schema as form fields without values (the create-case form
        /// fills them): choices of choice fields, every item (ID, Title) of a lookup field's list as
        /// its choices, multiple users for user fields that allow them. Read-only fields are left out.
        /// </summary>
        public static async Task<List<IField>> ConvertFieldsAsync(List<Cytefen.LocationData.Abstraction.Schema.Information.IField> schemaFields)
        {
            var fields = new List<IField>();
            foreach (var schemaField in schemaFields.Where(f => !f.ReadOnly))
            {
                IField field;
                switch (schemaField.TypeAsString)
                {
                    case "Lookup":
                        var lookupChoices = new List<ILookupChoice>();
                        try
                        {
                            var lookupContainer = await schemaField.GetLookupContainer().ConfigureAwait(false);
                            var lookupItems = await lookupContainer.ReadAll().ConfigureAwait(false);
                            while (lookupItems != null)
                            {
                                foreach (var item in lookupItems.Items)
                                {
                                    lookupChoices.Add(new LookupChoice
                                    {
                                        Id = (await item.FieldValues["ID"].GetValue().ConfigureAwait(false))?.ToString(),
                                        DisplayValue = (await item.FieldValues["Title"].GetValue().ConfigureAwait(false))?.ToString()
                                    });
                                }

                                lookupItems = lookupItems.GetNextPage == null ? null : await lookupItems.GetNextPage().ConfigureAwait(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A lookup whose list can't be read (e.g. one without a list id) still
                            // becomes a field, with no choices; the form routes some of them by name.
                            Logger.LogError(ex, "[FileController][ConvertFieldsAsync] lookup list of {FieldName} not read", schemaField.InternalName);
                        }

                        field = new LookupField { LookupChoices = lookupChoices };
                        break;
                    case "User":
                    case "UserMulti":
                        field = new UserField { AllowMultiple = schemaField.AllowMultipleValues };
                        break;
                    default:
                        field = new Field();
                        break;
                }

                if (schemaField.TypeAsString is "Choice" or "MultiChoice")
                {
                    field.ChoiceFieldValues = schemaField.Choices?.ToList();
                }

                field.Name = schemaField.InternalName;
                field.DisplayName = schemaField.Title;
                field.Type = schemaField.TypeAsString;
                field.Required = schemaField.Required;
                field.LocationDataField = schemaField;
                fields.Add(field);
            }

            return fields;
        }
    }
}
