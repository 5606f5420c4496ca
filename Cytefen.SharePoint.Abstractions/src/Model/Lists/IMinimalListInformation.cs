using System;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.Lists
{
    /// <summary>
    /// The minimal amount of information needed about a List on a SharePoint web to navigate it via the REST API  
    /// </summary>
    [PublicAPI]
    public interface IMinimalListInformation
    {
        /// <summary>
        /// The ID of the list (Guid)
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The title of the list
        /// </summary>
        [NotNull] string Title { get; }

        /// <summary>
        /// The URL to the list within this SharePoint web
        /// </summary>
        [NotNull] string AbsolutePath { get; }

        /// <summary>
        /// The base type of the list
        /// </summary>
        ListBaseType BaseType { get; }

        /// <summary>
        /// Whether the list is hidden
        /// </summary>
        bool Hidden { get; }
    }
}
