/*
 * Extension predicates that report whether a handler lists a given handler-function interface in
 * its SupportedFunctions. They let callers test a handler before the cast-based create, delete and
 * query extensions, which otherwise fail with InvalidCastException. A null handler throws
 * ArgumentNullException rather than returning false.
 */
using System;
using System.Linq;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class SupportedFunctions
    {
        public static bool SupportCreateItem([NotNull]this IHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            // Contains compares Type objects for equality, so a handler that implements
            // ICreateContainerItem but leaves it out of SupportedFunctions reports false.
            return handler.SupportedFunctions.Contains(typeof(ICreateContainerItem));
        }

        public static bool SupportCreateContainer([NotNull]this IHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            return handler.SupportedFunctions.Contains(typeof(ICreateContainer));
        }

        public static bool SupportDelete([NotNull]this IHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            // Checked before DeleteHandlerItem, whose cast to IDelete would otherwise throw.
            return handler.SupportedFunctions.Contains(typeof(IDelete));
        }

        public static bool SupportReadAllPaged([NotNull]this IHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            // Guards ReadAll; the list is matched on the exact interface type.
            return handler.SupportedFunctions.Contains(typeof(IReadAllPaged));
        }

        public static bool SupportQueryPaged([NotNull]this IHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            return handler.SupportedFunctions.Contains(typeof(IQueryPaged));
        }

        public static bool SupportFiles([NotNull]this IHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            // Same exact-type test, for ISupportFiles.
            return handler.SupportedFunctions.Contains(typeof(ISupportFiles));
        }
    }
}
