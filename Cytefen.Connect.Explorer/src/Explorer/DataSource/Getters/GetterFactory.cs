/*
 * Builds the getter that a schema element's Type attribute names. PostFixGetter calls back into
 * this factory for its nested element, so getters can nest.
 */
using System;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal class GetterFactory
    {
        private static readonly XName Type = "Type";

        public static BaseValueGetter CreateGetter(XElement schema)
        {
            // Matching is exact and case-sensitive. A missing attribute gives null and matches no
            // case, so Type="fieldvalue" or no Type at all reaches the NotSupportedException.
            switch (schema.Attribute(Type)?.Value)
            {
                case GetterTypes.FieldValue:
                    return new FieldValueGetter(schema);
                case GetterTypes.EnsureAbsoluteUrl:
                    return new EnsureAbsoluteUrlGetter(schema);
                case GetterTypes.PostFix:
                    return new PostFixGetter(schema);
                case GetterTypes.CurrentUser:
                    return new CurrentUserGetter(schema);
            }

            throw new NotSupportedException(string.Format("Getter type not supported {0}", schema));
        }
    }
}
