/*
 * Reads one field's value from the item, taking the field name from the schema's Field attribute.
 * A missing name, a missing field or an empty value each throws an exception.
 */
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal class FieldValueGetter : BaseValueGetter
    {
        public FieldValueGetter(XElement schema) : base(schema)
        {

        }

        public async override Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            var fieldName = this.Schema.Attribute(Names.Field)?.Value;
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new Exception($"Invalid FieldValueGetter Schema {this.Schema}. Field property required");
            }

            // The Boolean result is ignored. A miss leaves field null, and the next check handles
            // that.
            fieldValuesItem.FieldValues.TryGetValue(fieldName, out IFieldValue field);
            if (field == null)
            {
                throw new Exception($"Field {fieldName} not found in handlerItem");
            }
            // The value is cast to string, so a non-string value throws InvalidCastException here,
            // while null counts as empty.
            if (string.IsNullOrEmpty((string)await field.GetValue()))
            {
                throw new Exception($"Field {fieldName} value is empty");
            }

            // GetValue is awaited a second time, and the value returned comes from this second
            // call.
            return await field.GetValue();
        }

        private static class Names
        {
            public static readonly XName Field = "Field";
        }
    }
}
