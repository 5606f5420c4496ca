/*
 * Extension that saves an IHandlerItem through its handler cast to ISave; a handler without ISave
 * makes the cast throw InvalidCastException.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class SaveExtensions
    {
        [NotNull]
        public static Task SaveHandlerItem([NotNull] this IHandlerItem location, bool overWrite = false)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // overWrite is passed through unchanged and defaults to false.
            return ((ISave)location.Handler).Save(location, overWrite);
        }
    }
}
