/*
 * Wraps the property map of one search result row and reads selected properties from it. Each
 * string accessor returns the value stored under its key, or an empty string when the key is
 * absent, so a missing property never throws; ListItemId instead falls back to -1.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.Search.Result;

namespace Cytefen.LocationData.SharePoint.Search
{
    internal class SearchResultRow
{
    /// <summary>
    /// Stored as passed in, so whether key lookups ignore case depends on the comparer of the given
    /// dictionary.
    /// </summary>
    public readonly IReadOnlyDictionary<string, SpKeyValue> Properties;

    public SearchResultRow(
        IReadOnlyDictionary<string, SpKeyValue> properties)
    {
        Properties = properties;
    }

    public string Path
    {
        get
        {
            if (Properties.ContainsKey("Path"))
            {
                return Properties["Path"].Value;
            }

            return string.Empty;
        }
    }

    public string DefaultEncodingUrl
    {
        get
        {
            if (Properties.ContainsKey("DefaultEncodingURL"))
            {
                return Properties["DefaultEncodingURL"].Value;
            }

            return string.Empty;
        }
    }

    public string SpSiteUrl
    {
        get
        {
            if (Properties.ContainsKey("SPSiteUrl"))
            {
                return Properties["SPSiteUrl"].Value;
            }

            return string.Empty;
        }
    }

    public string SpWebUrl
    {
        get
        {
            if (Properties.ContainsKey("SPWebUrl"))
            {
                return Properties["SPWebUrl"].Value;
            }

            return string.Empty;
        }
    }

    public string ListUrl
    {
        get
        {
            if (Properties.ContainsKey("ListUrl"))
            {
                return Properties["ListUrl"].Value;
            }

            return string.Empty;
        }
    }

    public string ContentClass
    {
        get
        {
            // Looked up as all lower-case "contentclass", unlike the other keys, so it matches
            // only under that spelling or a case-insensitive comparer.
            if (Properties.ContainsKey("contentclass"))
            {
                return Properties["contentclass"].Value;
            }

            return string.Empty;
        }
    }

    public string ContentTypeId
    {
        get
        {
            if (Properties.ContainsKey("ContentTypeId"))
            {
                return Properties["ContentTypeId"].Value;
            }

            return string.Empty;
        }
    }

    public int ListItemId
    {
        get
        {
            // Returns -1 when the key is missing or its value does not parse as an int; for
            // example "12" gives 12, while "" or "abc" give -1.
            if (Properties.ContainsKey("ListItemID") && int.TryParse(Properties["ListItemID"].Value, out var val))
            {
                return val;
            }

            return -1;
        }
    }
}
}
