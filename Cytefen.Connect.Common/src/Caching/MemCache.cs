using System.Runtime.Caching;

namespace Cytefen.Connect.Common.Caching
{
    /// <summary>
    /// The one in-process cache that CacheManager stores its entries in.
    /// </summary>
    public static class MemCache
    {
        public static MemoryCache Instance { get; } = new MemoryCache("CytefenConnect");
    }
}
