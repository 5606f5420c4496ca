/*
 * Builds IsNull or IsNotNull CAML elements for the two null criteria types. Each field is resolved
 * through the schema dictionary to its internal name. The output is the operator element holding a
 * single FieldRef and no Value element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal class NullFilterExpressionBuilder : IFilterExpressionBuilder
    {
        private readonly IReadOnlyDictionary<string, FieldInformation> _schemaFields;

        public NullFilterExpressionBuilder(IReadOnlyDictionary<string, FieldInformation> schemaFields)
        {
            _schemaFields = schemaFields;
        }

        /// <summary>
        /// Only the two null criteria types are accepted; any other type throws
        /// NotSupportedException.
        /// </summary>
        public XElement GenerateExpression(BaseFilterCriteria criteria)
        {
            switch (criteria)
            {
                case IsNullFilterCriteria isNullFilterCriteria:
                    return CreateNullWrapperFilter(isNullFilterCriteria.Field, CamlFilterOperators.OperatorMappings[FilterOperator.IsNull]);
                case IsNotNullFilterCriteria isNotNullFilterCriteria:
                    return CreateNullWrapperFilter(isNotNullFilterCriteria.Field, CamlFilterOperators.OperatorMappings[FilterOperator.IsNotNull]);
                default:
                    throw new NotSupportedException($"Filter criteria type {criteria?.GetType()} not supported");
            }
        }

        private XElement CreateNullWrapperFilter(string fieldName, string nullFilterType)
        {
            // An unknown key throws ArgumentException naming the field, rather than the
            // dictionary's KeyNotFoundException.
            if (!_schemaFields.ContainsKey(fieldName))
            {
                throw new ArgumentException($"Field with name {fieldName} not found in schema");
            }

            var field = _schemaFields[fieldName];

            return new XElement(nullFilterType,
                new XElement(CamlNames.FieldRef, new XAttribute(CamlNames.Name, field.InternalName))
            );
        }
    }
}
