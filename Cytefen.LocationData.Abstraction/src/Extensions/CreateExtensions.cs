/*
 * Extension methods that forward creation to the location's handler, passing the location as the
 * parent container; callers should check SupportCreateItem or SupportCreateContainer first.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class CreateExtensions
    {
        [NotNull]
        public static Task<IContainerLocationItem> CreateHandlerItem([NotNull] this IContainerLocation location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // The cast throws InvalidCastException when the handler does not implement
            // ICreateContainerItem, and a null handler gives a NullReferenceException.
            return ((ICreateContainerItem)location.Handler).CreateItem(location);
        }

        [NotNull]
        public static Task<IContainerLocation> CreateHandlerContainer([NotNull] this IContainerLocation location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // The same cast rule applies with ICreateContainer; the returned task yields the new
            // container.
            return ((ICreateContainer)location.Handler).CreateContainer(location);
        }
    }
}
