using System;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.MemoryCache
{
    /// <summary>
    /// An entry of <see cref="CytefenMemoryCache"/>: made by <see cref="CytefenMemoryCache.CreateEntry"/>,
    /// filled by the caller and stored by <see cref="CytefenMemoryCache.SetEntry"/>.
    /// </summary>
    internal class CytefenMemoryCacheEntry
    {
        internal CytefenMemoryCacheEntry(object key)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public object Key { get; }

        public object? Value { get; set; }

        /// <summary>
        /// When the entry expires; null keeps it until it is removed.
        /// </summary>
        public DateTimeOffset? AbsoluteExpiration { get; set; }

        /// <summary>
        /// What the entry counts against the cache's size limit.
        /// </summary>
        public long? Size { get; set; }

        internal bool IsExpired(DateTimeOffset now) => AbsoluteExpiration.HasValue && AbsoluteExpiration.Value <= now;
    }
}
