/*
 * Describes a list view for browsing: its identity, names, the fields it shows, whether it is the
 * default view and its row limit.
 */
using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.List;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Interfaces
{
    public interface IBrowsingView
    {
        Guid Id { get; }
        [NotNull] string InternalName { get; }
        [NotNull] string Title { get; }
        [NotNull] IReadOnlyList<IBrowsingField> Fields { get; }
        bool IsDefaultView { get; }
        int RowLimit { get; }
    }
}
