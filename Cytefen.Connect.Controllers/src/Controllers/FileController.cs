/*
 * Turns a list of field values into editable field descriptions. Read-only fields are dropped, and
 * each remaining field becomes a Field holding its name, display name, type, required flag and
 * value as a string, plus the choice options for choice types. A value that cannot be read leaves
 * Value unset, and the error is logged unless it is the not-implemented message.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.LocationData.Abstraction.Fields;
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Connect.LoggerHelp;
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.Controllers
{
    public class FileController
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        #region Methods

        public static async Task<List<IField>> ConvertFieldValuesAsync(List<IFieldValue> allFields)
        {
            var fields = new List<IField>();

            var editableFields = allFields
                .Where(f => !f.Field.ReadOnly)
                .ToList();

            foreach (var spField in editableFields)
            {
                // A NotImplementedException thrown while reading field properties such as Choices
                // skips the field entirely, while one thrown by GetValue is caught inside and the
                // field is still added.
                try
                {
                    var field = new Field();
                    var type = spField.Field.TypeAsString;
                    if (type == "Choice" || type == "MultiChoice")
                    {
                        field.ChoiceFieldValues = spField.Field.Choices.ToList();
                    }
                    field.Name = spField.Field.InternalName;
                    field.DisplayName = spField.Field.Title;
                    field.Type = spField.Field.TypeAsString;

                    try
                    {
                        field.Value = (await spField.GetValue())?.ToString();
                    }
                    catch (Exception e)
                    {
                        // The message is lowercased before the check, so the standard
                        // not-implemented message is matched regardless of case and is never
                        // logged.
                        if (!e.Message.ToLower().Contains("the method or operation is not implemented"))
                        {
                            Logger.LogError($"[Cytefen.Connect.Controllers.Controllers.FileController][ConvertFieldValues] - Error - {e}");
                        }
                    }
                    if (spField.Field.Required)
                    {
                        field.Required = true;
                    }
                    else
                    {
                        field.Required = false;
                    }
                    fields.Add(field);
                }
                catch (NotImplementedException)
                {

                }
                catch
                {
                    throw;
                }
            }

            return fields;
        }
        #endregion Methods
    }
}
