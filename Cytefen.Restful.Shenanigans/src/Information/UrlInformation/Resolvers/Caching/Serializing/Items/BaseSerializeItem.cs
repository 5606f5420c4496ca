/*
 * Base for serialized cache items, holding the cache key and an optional expiry time.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items
{
    public class BaseSerializeItem
    {
        public DateTime? Expires { get; set; }
        
        public string Key { get; set; } = null!;
    }
}
