/*
 * Read-only view over a SharePoint web's property bag together with the site and web URLs it was
 * read for, exposing as strings the keys that the solution rules and resolvers check.
 */
using System.Collections.Generic;
using Cytefen.SharePoint.Abstractions.Model.Properties;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web
{
    internal class CytefenWebProperties: IPropertyBag
    {
        public CytefenWebProperties([NotNull] string siteUrl, [NotNull] string webUrl, IReadOnlyDictionary<string, object> properties)
        {
            SiteUrl = siteUrl;
            WebUrl = webUrl;
            Properties = properties;
        }

        [NotNull]
        public string SiteUrl { get; }

        [NotNull]
        public string WebUrl { get; }

        /// <summary>
        /// May be null when no property bag was returned; every typed getter below then returns
        /// null instead of throwing.
        /// </summary>
        public IReadOnlyDictionary<string, object> Properties { get; }

        [CanBeNull]
        public string CaseRelativeWebUrl
        {
            get
            {
                // A missing key and a null value both give null, so callers test the result with
                // IsNullOrWhiteSpace rather than against a particular value.
                if (Properties == null || !Properties.ContainsKey(CytefenPropertyNames.CaseRelativeWebUrl)) return default;
                return AsStringOrToStringOrDefault(Properties[CytefenPropertyNames.CaseRelativeWebUrl]);
            }
        }

        [CanBeNull]
        public string CytefenModule
        {
            get
            {
                if (Properties == null || !Properties.ContainsKey(CytefenPropertyNames.CytefenModule)) return default;
                return AsStringOrToStringOrDefault(Properties[CytefenPropertyNames.CytefenModule]);
            }
        }

        [CanBeNull]
        public string SiteItemId
        {
            get
            {
                // Looked up under the key spelled "SiteItemID", which differs in case from the
                // property name.
                if (Properties == null || !Properties.ContainsKey(CytefenPropertyNames.SiteItemId)) return default;
                return AsStringOrToStringOrDefault(Properties[CytefenPropertyNames.SiteItemId]);
            }
        }

        [CanBeNull]
        public string SiteListRelativeWebUrl
        {
            get
            {
                if (Properties == null || !Properties.ContainsKey(CytefenPropertyNames.SiteListRelativeWebUrl)) return default;
                return AsStringOrToStringOrDefault(Properties[CytefenPropertyNames.SiteListRelativeWebUrl]);
            }
        }

        [CanBeNull]
        public string SiteListName
        {
            get
            {
                if (Properties == null || !Properties.ContainsKey(CytefenPropertyNames.SiteListName)) return default;
                return AsStringOrToStringOrDefault(Properties[CytefenPropertyNames.SiteListName]);
            }
        }

        [Pure, CanBeNull]
        private static string AsStringOrToStringOrDefault(object value)
        {
            if (value == null) return default;
            if (value is string str) return str;
            return value.ToString();
        }

        /// <summary>
        /// Keys under which the values are stored in the bag; whether a lookup matches them
        /// ignoring case depends on the comparer of the dictionary passed in.
        /// </summary>
        internal class CytefenPropertyNames
        {
            public const string CaseRelativeWebUrl = "CaseRelativeWebUrl";
            public const string CytefenModule = "CytefenModule";
            public const string SiteItemId = "SiteItemID";
            public const string SiteListRelativeWebUrl = "SiteListRelativeWebUrl";
            public const string SiteListName = "SiteListName";
        }
    }
}
