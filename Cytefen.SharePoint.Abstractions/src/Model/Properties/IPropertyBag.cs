/*
 * Exposes a property bag as a read-only, never-null map from names to untyped values.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.Properties
{
    [PublicAPI]
    public interface IPropertyBag
    {
        [NotNull] IReadOnlyDictionary<string, object> Properties { get; }
    }
}
