/*
 * Immutable holder for a list's id, absolute path, title, base type and hidden flag.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.SharePoint.Abstractions.Model.Lists;
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Information.List
{
    public class MinimalListInformation : IMinimalListInformation
    {
        /// <summary>
        /// Rejects an empty Guid and a null or whitespace path or title. baseType and hidden are
        /// stored without checks.
        /// </summary>
        public MinimalListInformation(Guid id, [NotNull] string absolutePath, [NotNull] string title, ListBaseType baseType, bool hidden)
        {
            Guard.IsNotEqualTo(id, Guid.Empty, nameof(id));
            Guard.IsNotNullOrWhiteSpace(absolutePath, nameof(absolutePath));
            Guard.IsNotNullOrWhiteSpace(title, nameof(title));

            Id = id;
            AbsolutePath = absolutePath;
            Title = title;
            BaseType = baseType;
            Hidden = hidden;
        }

        public Guid Id { get; }
        public string Title { get; }
        public string AbsolutePath { get; }
        public ListBaseType BaseType { get; }
        public bool Hidden { get; }
    }
}
