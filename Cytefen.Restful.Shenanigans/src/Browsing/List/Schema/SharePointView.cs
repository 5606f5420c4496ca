using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Information.Extended.List;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    /// <summary>
    /// Represents information about a SharePoint list view.
    /// </summary>
    internal class SharePointView : IBrowsingView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointView"/> class.
        /// </summary>
        /// <param name="sourceView">The source view information.</param>
        /// <param name="fields">The fields available in this view.</param>
        public SharePointView(
            ViewInformationExtended sourceView,
            IReadOnlyList<IBrowsingField> fields)
        {
            SourceView = sourceView;
            Fields = fields;
        }

        /// <summary>
        /// Gets the title of the view.
        /// </summary>
        public string Title => SourceView.Title;

        /// <summary>
        /// Gets the internal name of the view.
        /// </summary>
        public string InternalName
        {
            // Same naming rule as GetViewByInternalNameAsync, so a name read here finds the same
            // view there.
            get
            {
                // For "/sites/a/Lists/x/Forms/AllItems.aspx" this gives "AllItems".
                var lastSegment = SourceView.ServerRelativeUrl.Split('/').LastOrDefault();
                return string.IsNullOrWhiteSpace(lastSegment)
                    ? Title
                    : Path.GetFileNameWithoutExtension(lastSegment);
            }
        }

        /// <summary>
        /// Gets the unique identifier of the view.
        /// </summary>
        public Guid Id => SourceView.Id;

        /// <summary>
        /// Gets the fields available in this view.
        /// </summary>
        public IReadOnlyList<IBrowsingField> Fields { get; }

        /// <summary>
        /// Gets whether this is the default view.
        /// </summary>
        public bool IsDefaultView => SourceView.DefaultView;

        /// <summary>
        /// Gets the row limit for the view.
        /// </summary>
        public int RowLimit => SourceView.RowLimit;

        /// <summary>
        /// The underlying source view.
        /// </summary>
        public readonly ViewInformationExtended SourceView;
    }
}
