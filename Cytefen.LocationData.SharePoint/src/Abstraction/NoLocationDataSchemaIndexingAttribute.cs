using System;

namespace Cytefen.LocationData.SharePoint.Abstraction
{
    /// <summary>
    /// Marks a built-in field that is not part of a list's schema, so it is not indexed with the
    /// list's fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class NoLocationDataSchemaIndexingAttribute : Attribute
    {
    }
}
