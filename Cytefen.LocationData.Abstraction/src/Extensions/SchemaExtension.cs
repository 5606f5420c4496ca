/*
 * Extension methods that fetch field and view schemas from a location's handler. Unlike the
 * cast-based extensions, they test the handler with a type check and throw a dedicated
 * LocationDoesNotSupport exception that carries the location when the provider interface is
 * missing, instead of an InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Exceptions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class SchemaExtension
    {
        [NotNull]
        public static Task<IReadOnlyDictionary<string, IField>> GetLocationHandlerFields(
            [NotNull] this IContainerLocation location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // The handler must implement ILocationFieldSchemaProvider; the provider receives the
            // original location back as its argument.
            if (location is IContainerLocation container && container.Handler is ILocationFieldSchemaProvider provider)
                return provider.GetLocationFields(location);

            throw new LocationDoesNotSupportLocationFieldsException(location);
        }

        [NotNull]
        public static Task<IReadOnlyList<IView>> GetLocationHandlerViews(
            [NotNull] this IContainerLocation location, string viewType = "")
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // The handler must implement ILocationViewSchemaProvider, otherwise the views
            // exception below is thrown.
            if (location is IContainerLocation container && container.Handler is ILocationViewSchemaProvider provider)
                return provider.GetLocationViews(location, viewType);

            throw new LocationDoesNotSupportLocationViewsException(location);
        }
    }
}
