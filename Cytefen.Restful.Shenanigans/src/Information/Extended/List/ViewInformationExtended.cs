using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.MagicMirror;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.View;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Extended.List
{
    /// <summary>
    /// Adds to a view the fields it shows and its query element, both filled from ListViewXml by
    /// the factory below.
    /// </summary>
    public class ViewInformationExtended : ViewInformation
    {
        /// <summary>
        /// Null until ExtractFieldsAndQueryByViewXmlSchema has run and found a ViewFields element.
        /// </summary>
        public IReadOnlyList<FieldInformation> Fields => _fields;

        public XElement Query { get; set; }


        private List<FieldInformation> _fields;

        public ViewInformationExtended ()
        {
        }

        public static class RestXmlFactoryExtended
        {
            #region XML Names and Namespaces

            internal static class XmlNames
            {
                /// <summary>
                /// Part of the View schema to define which fields are part of a view.
                /// </summary>
                [NotNull]
                public static readonly XName ViewFields = "ViewFields";

                /// <summary>
                /// Part of many schemas which contain XML format queries - CAML.
                /// </summary>
                [NotNull]
                public static readonly XName Query = "Query";

                /// <summary>
                /// Part of the schema for queries and for view fields, contains internal names
                /// of the fields.
                /// </summary>
                [NotNull]
                public static readonly XName FieldRef = "FieldRef";

                [NotNull]
                public static readonly XName Name = "Name";
            }

            #endregion

            /// <summary>
            /// Matches each FieldRef name in the view to a list field by internal name, keeping
            /// view order; names with no matching field are dropped.
            /// </summary>
            [CanBeNull]
            public static void ExtractFieldsAndQueryByViewXmlSchema (
                [NotNull] ViewInformationExtended view,
                [NotNull] List<FieldInformation> fields)
            {
                if (view == null) {
                    throw new ArgumentNullException (nameof (view));
                }

                if (fields == null) {
                    throw new ArgumentNullException (nameof (fields));
                }

                // Throws if ListViewXml is null or not well-formed XML.
                XElement viewXml = XElement.Parse (view.ListViewXml);

                // Null when the view defines no query.
                view.Query = viewXml.Element (XmlNames.Query);

                IEnumerable<XElement> viewFieldRefXml = viewXml?.Element (XmlNames.ViewFields)?.Elements (XmlNames.FieldRef);

                // Without a ViewFields element the field list is left unchanged.
                if (viewFieldRefXml == null)
                    return;

                var viewFields = viewFieldRefXml.Select (
                        f => f.Attribute (XmlNames.Name)?.Value)
                   .Select (
                        field =>
                            // No fields in View - This could happen if there are no fields to show in the view - weird, but could happen.
                            // Alternatively we could return fields that exist in list, but not in view - however this often does not make much sense
                            fields.FirstOrDefault (f => f.InternalName == field))
                   .Where (fld => fld != null)
                   .ToList ();

                view._fields = viewFields;
            }
        }
    }
}
