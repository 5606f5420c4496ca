/*
 * Builds the search schema once, in the constructor, and serves it from memory afterwards. The
 * embedded SearchSchema.xml supplies default fields and views; fields and views under
 * Search/Schema in the data source's SettingsElement are then merged in by internal name. Fields
 * must be built before views, because each view resolves its field names against the final
 * _fields. GetFields and GetViews ignore scope and type and return the cached results.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cytefen.LocationData.SharePoint.Tools;
using JetBrains.Annotations;
using System.Xml.Linq;
using Cytefen.LocationData.SharePoint.Search.Refiners;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    internal class SharePointSearchSchemaProvider
    {
        private static class XmlNames
        {
            public const string Field = "Field";
            public const string Fields = "Fields";
            public const string Views = "Views";
            public const string View = "View";
            public const string Search = "Search";
            public const string Schema = "Schema";
        }

        /// <summary>
        /// Matched as a suffix of the manifest resource names, ignoring case, and the first match
        /// is used.
        /// </summary>
        private const string FieldResourceFileName = "SearchSchema.xml";

        [NotNull]
        private readonly SharePointDataSource _sharePointDataSource;

        private IReadOnlyDictionary<string, IField> _fields = new Dictionary<string, IField>();
        private IReadOnlyDictionary<string, IView> _views = new Dictionary<string, IView>();

        public SharePointSearchSchemaProvider(SharePointDataSource sharePointDataSource)
        {
            _sharePointDataSource = sharePointDataSource;

            Init();
        }

        private void Init()
        {
            var defaultSearchSchema = LoadFieldSchemaResourceFile();

            // Order matters: InitViews reads _fields, so fields (defaults plus custom ones) must
            // be assigned first or views would resolve against the empty initial dictionary.
            InitFields(defaultSearchSchema);
            InitViews(defaultSearchSchema);
        }

        private void InitFields(XElement defaultSearchSchema)
        {
            var fields = new Dictionary<string, IField>();
            var fieldElements = defaultSearchSchema.Element(XmlNames.Fields)?.Elements(XmlNames.Field).Select(SharePointSearchField.CreateFromXml);
            if (fieldElements is object)
            {
                // ToDictionary throws ArgumentException if the embedded file defines two fields
                // with the same internal name.
                fields = fieldElements.ToDictionary(f => f.InternalName, f => f as IField);
            }

            var customFields = _sharePointDataSource.SharePointDataSourceOptions.SettingsElement?.Element(XmlNames.Search)?.Element(XmlNames.Schema)?.Element(XmlNames.Fields)?.Elements(XmlNames.Field);
            if (customFields is object)
            {
                foreach (var element in customFields)
                {
                    var field = SharePointSearchField.CreateFromXml(element);
                    // Custom fields go through AddOrUpdate keyed by internal name, so they are
                    // merged with the defaults instead of throwing on a shared name as
                    // ToDictionary does.
                    fields.AddOrUpdate(field.InternalName, field);
                }
            }

            _fields = fields;
        }

        private void InitViews(XElement defaultSearchSchema)
        {
            var views = new Dictionary<string, IView>();
            var elements = defaultSearchSchema.Element(XmlNames.Views)?.Elements(XmlNames.View).Select(v => SharePointSearchView.CreateFromXml(v, _fields));
            if (elements is object)
            {
                // Two default views with the same Name would make ToDictionary throw; a view
                // without a Name gets a fresh GUID and so cannot collide.
                views = elements.ToDictionary(f => f.InternalName, f => f as IView);
            }

            var customViews = _sharePointDataSource.SharePointDataSourceOptions.SettingsElement?.Element(XmlNames.Search)?.Element(XmlNames.Schema)?.Element(XmlNames.Views)?.Elements(XmlNames.View);
            if (customViews is object)
            {
                foreach (var element in customViews)
                {
                    var view = SharePointSearchView.CreateFromXml(element, _fields);
                    views.AddOrUpdate(view.InternalName, view);
                }
            }

            _views = views;
        }

        private XElement LoadFieldSchemaResourceFile()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Without a matching embedded resource the constructor fails, since Init runs from it.
            var resourcePath = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(FieldResourceFileName, StringComparison.CurrentCultureIgnoreCase));
            if (string.IsNullOrWhiteSpace(resourcePath))
            {
                throw new Exception("Unable to load default search schema");
            }
            using (var resourceStream = assembly.GetManifestResourceStream(resourcePath))
            {
                // The schema is fully loaded into an XElement before the stream is disposed at the
                // end of the using block.
                return XElement.Load(resourceStream);
            }
        }

        public Task<IReadOnlyDictionary<string, IField>> GetFields(IScope scope)
        {
            // Returns the same dictionary instance on every call, whatever the scope.
            return Task.FromResult(_fields);
        }

        public Task<IReadOnlyList<IView>> GetViews(IScope scope, string type)
        {
            // A new list is built on each call from the dictionary's values; the scope and type
            // arguments have no effect.
            return Task.FromResult(_views.Values.ToList() as IReadOnlyList<IView>);
        }
    }
}
