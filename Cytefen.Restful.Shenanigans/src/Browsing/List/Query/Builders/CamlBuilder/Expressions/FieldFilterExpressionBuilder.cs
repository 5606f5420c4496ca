/*
 * Turns field comparisons and In criteria into CAML elements. Each field is resolved in the schema
 * dictionary to get its internal name and type. GetFilterValue then normalises the values by field
 * type. When a lookup or user field is compared with an int, the FieldRef gets a LookupId
 * attribute so the value is matched as an id. Unknown fields raise ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.Field.Types;


namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal class FieldFilterExpressionBuilder : IFilterExpressionBuilder
    {
        /// <summary>
        /// Lookup and user field types are the ones whose values may be given as item ids.
        /// </summary>
        private static readonly List<string> LookupFieldTypes = new()
        {
            FieldTypeNames.Lookup, FieldTypeNames.LookupMulti, FieldTypeNames.User, FieldTypeNames.UserMulti
        };

        private readonly IReadOnlyDictionary<string, FieldInformation> _schemaFields;

        public FieldFilterExpressionBuilder(IReadOnlyDictionary<string, FieldInformation> schemaFields)
        {
            _schemaFields = schemaFields;
        }


        public XElement GenerateExpression(BaseFilterCriteria criteria)
        {
            switch (criteria)
            {
                case FieldFilterCriteria fieldFilterCriteria:
                    // The criteria's own operator chooses the CAML element, including IsNull,
                    // IsNotNull and In.
                    return DefaultFilterExpression(fieldFilterCriteria.FilterOperator, fieldFilterCriteria);
                case InFilterCriteria inFilterCriteria:
                    // The In criteria's Field is used directly as the schema key.
                    return CreateInExpression(inFilterCriteria.Field, inFilterCriteria.Values);
                default:
                    throw new NotSupportedException($"Filter criteria type {criteria?.GetType()} not supported");
            }
        }

        private XElement DefaultFilterExpression(FilterOperator filterOperation, FieldFilterCriteria criteria)
        {
            var operation = CamlFilterOperators.OperatorMappings[filterOperation];

            // criteria.Field is the schema key; only the resolved InternalName appears in the
            // generated XML.
            if (!_schemaFields.ContainsKey(criteria.Field))
            {
                throw new ArgumentException($"Field with name {criteria.Field} not found in schema");
            }

            var field = _schemaFields[criteria.Field];

            // Null tests emit no Value element, so value conversion is skipped for them.
            var filterValue = filterOperation is FilterOperator.IsNull or FilterOperator.IsNotNull
                ? null
                : GetFilterValue(field.InternalName, criteria.Value);

            // The check uses the runtime type of the raw value. For example, the int 5 on a Lookup
            // field selects the lookup form, while the string "5" does not.
            var isLookupId = LookupFieldTypes.Contains(field.TypeAsString) && criteria.Value is int;

            switch (filterOperation)
            {
                case FilterOperator.IsNull:
                case FilterOperator.IsNotNull:
                    return new XElement(operation,
                        new XElement(CamlNames.FieldRef, new XAttribute(CamlNames.Name, field.InternalName))
                    );
                case FilterOperator.In:
                    // A single-value In is passed to the In builder as a one-element array.
                    return CreateInExpression(field.InternalName, new[] {criteria.Value});
                default:
                    return !isLookupId
                        ? CreateFieldFilterElement(filterOperation, field, filterValue)
                        : CreateLookupFieldFilterElement(filterOperation, field, filterValue);
            }
        }

        private static XElement CreateFieldFilterElement(FilterOperator filterOperation, FieldInformation field, object filterValue)
        {
            // The Value element carries the field's own type name, so text and number fields are
            // compared by their declared type.
            return new XElement(CamlFilterOperators.OperatorMappings[filterOperation],
                new XElement(CamlNames.FieldRef,
                    new XAttribute(CamlNames.Name, field.InternalName)
                ),
                new XElement(CamlNames.Value,
                    new XAttribute(CamlNames.Type, field.TypeAsString),
                    filterValue)
            );
        }

        private static XElement CreateLookupFieldFilterElement(FilterOperator filterOperation, FieldInformation field, object filterValue)
        {
            // The lookup form marks the FieldRef with LookupId and types the value as Integer, so
            // the id is compared rather than the display text.
            return new XElement(CamlFilterOperators.OperatorMappings[filterOperation],
                new XElement(CamlNames.FieldRef,
                    new XAttribute(CamlNames.Name, field.InternalName),
                    new XAttribute(CamlNames.LookupId, CamlNames.TrueValue)
                ),
                new XElement(CamlNames.Value,
                    new XAttribute(CamlNames.Type, CamlNames.Integer),
                    filterValue)
            );
        }

        private XElement CreateInExpression(string fieldName, object[] values)
        {
            if (!_schemaFields.ContainsKey(fieldName))
            {
                throw new ArgumentException($"Field with name {fieldName} not found in schema");
            }

            var field = _schemaFields[fieldName];
            // Only the first value's type decides the lookup form for the whole list, and an empty
            // array gives the plain form.
            var isLookupId = LookupFieldTypes.Contains(field.TypeAsString) && values.FirstOrDefault() is int;
            // Each value becomes its own Value element inside one Values element.
            var renderValues = values
                .Select(value => GetFilterValue(field.InternalName, value))
                .Select(value => new XElement(CamlNames.Value, new XAttribute(CamlNames.Type, field.TypeAsString), value));

            var queryValues = new XElement(CamlNames.Values, renderValues);

            return new XElement(CamlFilterOperators.OperatorMappings[FilterOperator.In],
                isLookupId ? new XElement(CamlNames.FieldRef,
                    new XAttribute(CamlNames.Name, field.InternalName),
                    new XAttribute(CamlNames.LookupId, CamlNames.TrueValue)
                ) : new XElement(CamlNames.FieldRef, new XAttribute(CamlNames.Name, field.InternalName)),
                queryValues);
        }

        private object GetFilterValue(string fieldName, object value)
        {
            // Callers pass the internal name here, so the internal name must itself be a schema
            // key; otherwise this throws even after an earlier lookup by display key succeeded.
            if (!_schemaFields.ContainsKey(fieldName))
            {
                throw new ArgumentException($"Field with name {fieldName} not found in schema");
            }

            var field = _schemaFields[fieldName];
            switch (field.TypeAsString)
            {
                case FieldTypeNames.UserMulti:
                case FieldTypeNames.User:
                    // A user value starting with "<UserID", compared ignoring case in the current
                    // culture, becomes an empty UserID element instead of text.
                    if (value != null && value.ToString().StartsWith("<UserID", StringComparison.CurrentCultureIgnoreCase))
                    {
                        return new XElement("UserID");
                    }

                    // Other user values are written as their string form, and null becomes an
                    // empty string.
                    return value?.ToString() ?? "";
                case FieldTypeNames.DateTime:
                    switch (value)
                    {
                        case DateTime dateTimeValue:
                            // The time is converted to UTC before formatting; a DateTime of
                            // Unspecified kind is treated as local time by ToUniversalTime. FFF
                            // drops trailing zeros in the fraction.
                            return $"{dateTimeValue.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.FFFZ}";
                        // Strings containing "Now" pass through unchanged. Any other string or
                        // type for a date field throws.
                        case string rawDateTimeValue when rawDateTimeValue.Contains("Now"):
                            return rawDateTimeValue;
                        default:
                            throw new Exception($"Unable to parse date filter value {value} for field {field.InternalName}");
                    }
                default:
                    // CDATA is kept as a node so its text is not escaped; null becomes an empty
                    // string, and numbers are written in the invariant culture, so 1.5 stays "1.5".
                    return value is XCData xmlCdata
                        ? xmlCdata
                        : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            }
        }
    }
}
