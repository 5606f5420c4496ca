using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class DeleteExtensions
    {
        /// <summary>
        /// Calls Delete on the handler directly, so it compiles only while IHandler exposes Delete;
        /// SupportDelete reports whether IDelete is listed.
        /// </summary>
        [NotNull]
        public static Task DeleteHandlerItem([NotNull] this IHandlerItem location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            return location.Handler.Delete(location);
        }
    }
}
