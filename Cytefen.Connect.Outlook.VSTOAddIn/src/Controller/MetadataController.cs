/*
 * Reads a SharePoint document's metadata into an upload status and writes field values back to it.
 * GetFileDataAsync resolves a data source for the URL through the add-in's DataSourceProvider,
 * loads the item and splits the URL into folder and file name. BuildUploadStatusAsync then fills
 * in identifiers, creation date, author and content type, plus the converted fields limited to
 * those in the list's default edit view, and flags required fields left empty.
 * ConvertFieldValuesAsync turns location-data field values into Connect field objects, attaching
 * choices, lookup choices or users by field type. UpdateEmailAsync reloads the item, sets the
 * supplied values and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.Context;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Microsoft.Extensions.Logging;
using Telerik.Windows.Data;
using Cytefen.Connect.Context;
using Cytefen.Connect.WpfControls;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using IField = Cytefen.Connect.DataProvider.Base.IField;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public class MetadataController
    {
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<LogHistory>();

        #region Public methods

        /// <summary>
        /// Returns UploadStatus object which contains important information about metadata and file for particular sharepoint document
        /// </summary>
        /// <param name="fileUrl">Document sharepoint url</param>
        /// <returns></returns>
        public static async Task<IUploadStatus> GetFileDataAsync(string fileUrl)
        {
            var locationInformation = new SharePointLocationInformation(fileUrl);
            var datasource = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation);

            var fileItem = await GetFileItemAsync(fileUrl, datasource).ConfigureAwait(false);
            var upload = fileUrl.Substring(0, fileUrl.LastIndexOf('/'));
            var fileName = fileUrl.Substring(fileUrl.LastIndexOf('/') + 1);

            var uploadStatus = await BuildUploadStatusAsync(upload, fileName, fileItem, datasource).ConfigureAwait(false);
            return uploadStatus;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Builds a fresh location from the URL and asks the data source for the item at that
        /// location.
        /// </summary>
        private static async Task<IContainerLocationItem> GetFileItemAsync(string fileUrl, IDataSource dataSource)
        {
            var fileLocation = new SharePointLocationInformation(fileUrl);
            return await dataSource.GetContainerLocationItem(fileLocation);
        }

        private static async Task<IUploadStatus> BuildUploadStatusAsync(string folderUrl, string fileName, IContainerLocationItem fileItem, IDataSource dataSource)
        {
            IUploadStatus uploadStatus = new UploadStatus();
            // Any exception leaves a partly filled status, logged and marked CommonException.
            try
            {
                var locationInformation = fileItem.LocationInformation as SharePointLocationInformation;

                uploadStatus.FullUrlToFile = folderUrl + "/" + fileName;
                uploadStatus.FileName = fileName;
                // Fields are read by their internal names GUID, ID, Created, Author and
                // ContentTypeId. Each value is converted with ToString, so a null value throws
                // into the catch below and the status becomes CommonException.
                var guid = await fileItem.FieldValues["GUID"].GetValue().ConfigureAwait(false);
                uploadStatus.FileItemGuid = guid.ToString();
                uploadStatus.WebUrl = locationInformation.WebUrl;
                uploadStatus.FolderUrl = locationInformation.FolderUrl;
                uploadStatus.Status = BaseTypes.UploadStatus.UploadSuccess;

                var uri = new Uri(locationInformation.FolderUrl);
                var tenancyname = uri.Scheme + "://" + uri.Authority;
                var instancepath = locationInformation.FolderUrl.Substring(tenancyname.Length);

                uploadStatus.ServerRelativeUrl = instancepath + "/" + fileName;

                var itemId = await fileItem.FieldValues["ID"].GetValue().ConfigureAwait(false);
                uploadStatus.ItemId = itemId.ToString();

                var createdTime = await fileItem.FieldValues["Created"].GetValue().ConfigureAwait(false);
                // A parsable Created value without an offset has Kind Unspecified, which
                // ToLocalTime treats as UTC. Unparsable text falls back to the current local time,
                // so CreatedDateTime is never left unset.
                uploadStatus.CreatedDateTime = DateTime.TryParse(createdTime.ToString(), out DateTime result) ? result.ToLocalTime() : DateTime.Now.ToLocalTime();
                uploadStatus.CreatedTime = uploadStatus.CreatedDateTime.ToString();

                var author = await fileItem.FieldValues["Author"].GetValue();
                uploadStatus.Author = author.ToString();
                var contentTypeId = await fileItem.FieldValues["ContentTypeId"].GetValue().ConfigureAwait(false);
                uploadStatus.ContentTypeId = contentTypeId.ToString();

                var defaultViewFields = await GetDefaultViewFieldValuesAsync(fileItem, dataSource);

                // Keeps only values whose field internal name matches a default-view field,
                // compared case-insensitively through ToLower. ConvertFieldValuesAsync then also
                // drops read-only fields.
                var fields = await ConvertFieldValuesAsync(fileItem.FieldValues.Values.ToList().Where(fv => defaultViewFields.Any(f => f.InternalName.ToLower() == fv.Field.InternalName.ToLower())).ToList()).ConfigureAwait(false);
                uploadStatus.Fields = fields;

                // Conversion maps null values and DateTime.MinValue to an empty string, so such
                // values count as missing here. When any are found, the status is lowered from
                // UploadSuccess to MissingRequiredData.
                uploadStatus.EmptyRequiredFields = fields.Where(field => field.Required && string.IsNullOrEmpty(field.Value)).ToList();
                if (uploadStatus.EmptyRequiredFields?.Count > 0)
                {
                    uploadStatus.Status = BaseTypes.UploadStatus.MissingRequiredData;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "[MetadataController][BuildUploadStatusAsync] {FileUrl}", uploadStatus.FullUrlToFile);
                uploadStatus.Status = BaseTypes.UploadStatus.CommonException;
                uploadStatus.Error = ex.Message;
            }

            return uploadStatus;
        }

        /// <summary>
        /// Skips read-only fields. A failure while converting one field is logged and omits only
        /// that field, so the returned list can be shorter than the input.
        /// </summary>
        private static async Task<List<IField>> ConvertFieldValuesAsync(IEnumerable<IFieldValue> allFields)
        {
            var fields = new List<IField>();

            var visibleFields = allFields.Where(f => !f.Field.ReadOnly).ToList();

            foreach (var spField in visibleFields)
            {
                try
                {
                    IField field = new Field();
                    var typeAsString = spField.Field.TypeAsString;

                    // Adding choices to choice-type field
                    if (typeAsString is "Choice" or "MultiChoice")
                    {
                        field.ChoiceFieldValues = spField.Field.Choices.ToList();
                    }

                    // Each type test matches different TypeAsString values, so at most one branch
                    // runs. The User and Lookup branches replace the plain Field with a
                    // specialised instance.
                    if (typeAsString is "User" or "UserMulti")
                    {
                        field = GetUserField(spField);
                    }

                    // Adding choices to lookup-type field
                    if (typeAsString == "Lookup")
                    {
                        field = new LookupField();
                        // Reads every item of the lookup's target container on each conversion.
                        // Each item's ID and Title become a choice's Id and DisplayValue.
                        var lookupContainerItems = await spField.Field.GetLookupContainer().ConfigureAwait(false);
                        var lookupContainerResults = await lookupContainerItems.ReadAll().ConfigureAwait(false);

                        var lookupChoices = new List<ILookupChoice>();
                        foreach (var item in lookupContainerResults.Items)
                        {
                            ILookupChoice lookupChoice = new LookupChoice();

                            var id = await item.FieldValues["ID"].GetValue().ConfigureAwait(false);
                            var title = await item.FieldValues["Title"].GetValue().ConfigureAwait(false);

                            lookupChoice.Id = id.ToString();
                            lookupChoice.DisplayValue = title.ToString();
                            lookupChoices.Add(lookupChoice);
                        }

                        ((field as ILookupField)!).LookupChoices = lookupChoices;
                    }

                    // Common properties are set after the branches so they land on whichever
                    // instance was chosen above.
                    field.Name = spField.Field.InternalName;
                    field.DisplayName = spField.Field.Title;
                    field.Type = spField.Field.TypeAsString;

                    var value = await spField.GetValue().ConfigureAwait(false);
                    // A DateTime.MinValue date and a null value both become "", while any other
                    // value uses ToString, for example 5 becomes "5".
                    field.Value = value is DateTime dateTimeValue
                        ? dateTimeValue == DateTime.MinValue
                            ? String.Empty
                            : value.ToString()
                        : value != null
                            ? value.ToString()
                            : String.Empty;
                    field.LocationDataField = spField.Field;
                    field.Required = spField.Field.Required ? true : false;

                    fields.Add(field);
                }
                catch (Exception ex)
                {
                    Logger.LogError($"ConvertFieldValues:{ex}");
                }
            }

            return fields;
        }

        /// <summary>
        /// Keys index the item's FieldValues by internal name. All values are set before a single
        /// SaveHandlerItem call, and an empty dictionary still triggers the save.
        /// </summary>
        public static async Task UpdateEmailAsync(Dictionary<string, object> missingRequiredFieldValues, string fileUrl)
        {
            var locationInformation = new SharePointLocationInformation(fileUrl);
            var datasource = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation);

            var fileItem = await GetFileItemAsync(fileUrl, datasource).ConfigureAwait(false);
            foreach (var field in missingRequiredFieldValues)
            {
                await fileItem.FieldValues[field.Key].SetValue(field.Value).ConfigureAwait(false);
            }
            await fileItem.SaveHandlerItem().ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves the list container from the item's ListUrl and asks the data source, used as an
        /// ILocationViewSchemaProvider, for the views of the Edit button type. If no view is the
        /// default, FirstOrDefault returns null and reading Fields throws, which
        /// BuildUploadStatusAsync catches as CommonException.
        /// </summary>
        private static async Task<IReadOnlyList<Cytefen.LocationData.Abstraction.Schema.Information.IField>> GetDefaultViewFieldValuesAsync(IContainerLocationItem fileItem, IDataSource dataSource)
        {
            var locationInformation = fileItem.LocationInformation as SharePointLocationInformation;
            var locationInformationContainer = new SharePointLocationInformation(locationInformation.ListUrl);

            var container = await dataSource.GetContainerLocation(locationInformationContainer);
            var views = await( dataSource as ILocationViewSchemaProvider ).GetLocationViews(container, nameof(ViewButtonType.Edit));
            return views.FirstOrDefault(v => v.IsDefaultView).Fields;
        }

        private static IField GetUserField(IFieldValue fieldValue)
        {
            var content = fieldValue.Field;
            IField field = new UserField();

            var userField = field as IUserField;
            // AllowMultiple is set only when the field allows multiple values; otherwise it keeps
            // UserField's initial value.
            if(content.AllowMultipleValues)
            {
                userField.AllowMultiple = true;
            }

            var users = new List<IUser>();
            // Reads a property named UserItems by reflection from the concrete field-value type.
            // If that property is absent, the null lookup throws, and the caller logs the error
            // and omits the field. A value that is not an IReadOnlyList<UserItem> gives an empty
            // user list.
            var userItems = (fieldValue.GetType().GetProperties().FirstOrDefault(prop => prop.Name == "UserItems").GetValue(fieldValue) as IReadOnlyList<UserItem>);
            if (userItems != null)
            {
                foreach (var userItem in userItems)
                {
                    // Each user item's Id is converted with Convert.ToInt32, and its Title and
                    // Email are copied as the user's Name and Email.
                    var user = new Connect.DataProvider.Base.User
                    {
                        Id = System.Convert.ToInt32(userItem.Id),
                        Name = userItem.Title,
                        Email = userItem.Email
                    };
                    users.Add(user);
                }
            }

            userField.Users = users;
            return field;
        }

        #endregion Private methods
    }
}
