/*
 * Holds the internal name DocLink, kept apart from the classes for SharePoint's own built-in
 * names.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema
{
    [PublicAPI]
    public static class BuiltInCytefenFieldNames
    {
        [NotNull]
        public const string DocLink = "DocLink";
    }
}
