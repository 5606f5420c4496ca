/*
 * Thread-safe in-memory map from a location URL to its title. The URL is lowercased on both read
 * and write, so "Site/A" and "site/a" share one entry.
 */
using System;
using System.Collections.Concurrent;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema
{
    internal class LocationTitleCache
    {
        public string GetLocationTitleFromCache(string locationUrl)
        {
            // Empty or whitespace URLs also throw ArgumentNullException, not only null.
            if (string.IsNullOrWhiteSpace(locationUrl))
            {
                throw new ArgumentNullException(nameof(locationUrl));
            }

            string key = locationUrl.ToLower();
            // A miss is not an error: the out value stays null and the method returns null.
            _locationTitleCache.TryGetValue(key, out string result);
            return result;
        }

        public void AddOrUpdateLocationTitleToCache(string locationUrl, string title)
        {
            if (string.IsNullOrWhiteSpace(locationUrl))
            {
                throw new ArgumentNullException(nameof(locationUrl));
            }

            string key = locationUrl.ToLower();

            // A later write for the same lowercased URL replaces the earlier title. A null title
            // is stored like any other value.
            _locationTitleCache.AddOrUpdate(key, title, (existingKey, existingTitle) => title);
        }

        [NotNull] private readonly ConcurrentDictionary<string, string> _locationTitleCache = new ConcurrentDictionary<string, string>();
    }
}
