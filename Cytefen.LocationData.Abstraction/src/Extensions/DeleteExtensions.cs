using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class DeleteExtensions
    {
        /// <summary>
        /// Deletes through the handler's IDelete; the cast throws if the handler does not implement
        /// it, so check SupportDelete first.
        /// </summary>
        [NotNull]
        public static Task DeleteHandlerItem([NotNull] this IHandlerItem location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            return ((IDelete)location.Handler).Delete(location);
        }
    }
}
