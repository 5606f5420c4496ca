/*
 * Describes the single default user view, titled "Display", which shows the title, description and
 * email fields.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Users
{
    using Fields;

    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System.Collections.Generic;

    /// <summary>
    /// Only Id can be set after construction, and GetViews sets it; InternalName, ViewType and
    /// ViewScope stay null and RowLimit stays 0. Each instance creates its own three field objects.
    /// </summary>
    class DisplayView : IView
    {
        /// <inheritdoc />
        public object Id { get; internal set; }

        /// <inheritdoc />
        public string Title { get; } = "Display";

        /// <inheritdoc />
        public string InternalName { get; }

        /// <inheritdoc />
        public string ViewType { get; }

        /// <inheritdoc />
        public string ViewScope { get; }

        /// <inheritdoc />
        public int RowLimit { get; }

        /// <inheritdoc />
        public IReadOnlyList<IField> Fields { get; } = new IField[]
        {
            new TitleField(),
            new DescriptionField(),
            new EmailField()
        };

        /// <inheritdoc />
        public bool IsDefaultView { get; } = true;
    }
}
