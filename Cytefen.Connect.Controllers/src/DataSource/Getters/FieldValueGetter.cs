/*
 * Reads the field named by the schema's Field attribute from the given field-values item and
 * returns its value, throwing when the name, the field or a non-empty value is missing.
 */
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    public class FieldValueGetter : BaseValueGetter
    {
        public FieldValueGetter(XElement schema) : base(schema)
        {
        }

        public override async Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            var fieldName = Schema.Attribute(Names.Field)?.Value;

            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new Exception($"Invalid FieldValueGetter Schema {Schema}. Field property required");
            }

            // The item must not be null; an absent name leaves field null, which the next check
            // reports.
            fieldValuesItem.FieldValues.TryGetValue(fieldName, out IFieldValue field);

            if (field == null)
            {
                throw new Exception("Field " + fieldName + " not found in handlerItem");
            }

            // The value is cast to string for the emptiness check, then awaited again for the
            // result.
            if(string.IsNullOrEmpty((string)await field.GetValue()))
            {
                throw new Exception("Field " + fieldName + " value is empty");
            }

            return await field.GetValue();
        }

        private static class Names
        {
            public static readonly XName Field = "Field";
        }
    }
}
