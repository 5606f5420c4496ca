/*
 * Maps a getter schema's Type attribute to a value getter; EnsureAbsoluteUrl and PostFix getters
 * call back into this factory for their nested Getter element, so getters chain.
 */
using System;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    public static class GetterFactory
    {
        private static readonly XName Type = "Type";

        public static BaseValueGetter CreateGetter(XElement schema)
        {
            // Matching is case-sensitive; a missing or unknown Type throws NotSupportedException.
            switch (schema.Attribute(Type)?.Value)
            {
                case "FieldValue":
                    return new FieldValueGetter(schema);
                case "EnsureAbsoluteUrl":
                    return new EnsureAbsoluteUrlGetter(schema);
                case "PostFix":
                    return new PostFixGetter(schema);
                case "CurrentUser":
                    return new CurrentUserGetter(schema);
                default:
                    throw new NotSupportedException($"Getter type not supported {schema}");
            }
        }
    }
}
