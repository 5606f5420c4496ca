/*
 * Abstract base for one result row, holding its identifier, a path that may be null, a container
 * flag and a read-only metadata dictionary.
 */
using JetBrains.Annotations;
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.Browsing.Objects
{
    public abstract class PagedResultItem
    {
        public string Id { get; internal set; }
        
        public string Path { get; internal set; } //SP can return null

        public bool IsContainer { get; internal set; }
        
        public IReadOnlyDictionary<string, object> Metadata { get; set; }
    }
}
