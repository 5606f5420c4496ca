/*
 * Turns a location item's field values into the application's IField list and loads the container
 * item behind a file URL. The conversion drops read-only fields and skips any field whose
 * conversion throws. The item lookup goes through the explorer window's shared data-source
 * provider. The two static methods share only the logger, and both log entry and exit with the
 * caller's details.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cytefen.Connect.Explorer
{
    public static class FileController
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Output keeps the input order of the writable fields. An empty input gives an empty list,
        /// while a null input throws from Where before the loop starts.
        /// </summary>
        public static List<IField> ConvertFieldValues(List<IFieldValue> allFields)
        {
            Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            List<IField> cytefenFields = new List<IField>();
            //remove only the readonly fields
            List<IFieldValue> fields = allFields.Where(f => !f.Field.ReadOnly).ToList();
            Logger.LogVerbose("[Explorer][FileController][ConvertFieldValues] parsing each field");
            foreach (var currentField in fields)
            {
                try
                {
                    IField f = new Field();
                    // The comparison is exact and case-sensitive, so only these two type names
                    // copy their choices; other types keep ChoiceFieldValues as Field initialises
                    // it.
                    if (currentField.Field.TypeAsString == "Choice" || currentField.Field.TypeAsString == "MultiChoice")
                    {
                        f.ChoiceFieldValues = currentField.Field.Choices.ToList();
                    }
                    Logger.LogVerbose("[Explorer][FileController][ConvertFieldValues] Field type  {FieldName}", currentField.Field.InternalName);
                    f.Name = currentField.Field.InternalName;
                    f.DisplayName = currentField.Field.Title;
                    f.Type = currentField.Field.TypeAsString;
                    // Result blocks until the value task finishes, and a null value leaves Value
                    // null. A faulted task rethrows here wrapped in AggregateException, which the
                    // general handler below logs.
                    f.Value = currentField.GetValue().Result?.ToString();
                    if (currentField.Field.Required)
                        f.Required = true;
                    else
                        f.Required = false;

                    Logger.LogVerbose("[Explorer][FileController][ConvertFieldValues] field is added to collection");
                    // The field is added only after every property is set, so a field that throws
                    // part way leaves no partial entry.
                    cytefenFields.Add(f);
                }
                catch (NotImplementedException)
                {
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop moves on, so one failing field drops only
                    // itself from the result.
                    Logger.LogError(ex, "[Explorer][FileController][ConvertFieldValues] Something went wrong {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                }
            }
            Logger.LogInformation("Exited the {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            return cytefenFields;
        }

        /// <summary>
        /// Dereferences CytefenExplorerWindow.DataSourceProvider without a check, so it must
        /// already be set before this is called.
        /// </summary>
        public static async Task<IContainerLocationItem> GetFileItemAsync(string fileUrl)
        {
            Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            // The same location object picks the data source and is then passed to it to fetch the
            // item.
            var metadata = new SharePointLocationInformation(fileUrl);

            var dataProvider = CytefenExplorerWindow.DataSourceProvider.GetDataSourceByLocationInformation(metadata);
            Logger.LogVerbose("[Explorer][FileController][GetFileItemAsync] Getting file item");
            // There is no catch here, so failures from the data source reach the caller.
            var item = await dataProvider.GetContainerLocationItem(metadata);
            Logger.LogInformation("Exited the {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            return item;
        }
    }
}
