using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Versions.Diff
{
    public static class ValueEqualityComparer
    {
        /// <summary>
        /// Compares metadata values of item versions: values are equal by <see cref="object.Equals(object, object)"/>,
        /// and collections (multi-value fields) are equal when their elements are, in order.
        /// </summary>
        public class MetadataItemValueComparer : IEqualityComparer<object>
        {
            [NotNull]
            public static MetadataItemValueComparer Instance { get; } = new MetadataItemValueComparer();

            public new bool Equals(object x, object y)
            {
                if (x is IEnumerable xs && !(x is string) && y is IEnumerable ys && !(y is string))
                {
                    return xs.Cast<object>().SequenceEqual(ys.Cast<object>(), this);
                }

                return object.Equals(x, y);
            }

            public int GetHashCode(object obj)
            {
                if (obj is IEnumerable items && !(obj is string))
                {
                    return items.Cast<object>().Aggregate(17, (hash, item) => hash * 31 + GetHashCode(item));
                }

                return obj?.GetHashCode() ?? 0;
            }
        }
    }
}
