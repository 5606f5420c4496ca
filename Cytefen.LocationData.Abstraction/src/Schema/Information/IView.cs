using System.Collections.Generic;

namespace Cytefen.LocationData.Abstraction.Schema.Information
{
    public interface IView
    {
        /// <summary>
        /// Id of the view
        /// </summary>
        object Id { get; }

        /// <summary>
        /// Title of the view
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Internal name of the view
        /// </summary>
        string InternalName { get; }

        /// <summary>
        /// Fields in the View
        /// </summary>
        IReadOnlyList<IField> Fields { get; }

        /// <summary>
        /// Gets the type of the current view
        /// </summary>
        string ViewType { get; }

        /// <summary>
        /// True if the view is the default view
        /// </summary>
        bool IsDefaultView { get; }

        /// <summary>
        /// Scope of the view. [Recursive, RecursiveAll, FilesOnly]
        /// </summary>
        string ViewScope { get; }

        /// <summary>
        /// Row limit
        /// </summary>
        int RowLimit { get; }
    }
}
