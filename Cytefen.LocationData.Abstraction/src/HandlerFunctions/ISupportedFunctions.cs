using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// Holds the interface types a handler supports; the SupportedFunctions extensions test
    /// membership in this list.
    /// </summary>
    public interface ISupportedFunctions
    {
        /// <summary>
        /// Gets a list of what a <see cref="Cytefen.LocationData.Abstraction.Location.IHandler"/> supports
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<Type> SupportedFunctions { get; }
    }
}
