/*
 * Defines the user field "Title" as a read-only Text field whose title comes from Localize. It is
 * the only user field that offers a filter operator, StartsWith.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Users.Fields
{
    using Localization;

    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// InternalName is nameof(this.Title), which yields "Title", so Title resolves as
    /// Localize.GetValue("Title") on each read. Sortable stays false and DefaultValue stays null
    /// because neither is assigned.
    /// </summary>
    class TitleField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public override IReadOnlyList<FilterOperator> SupportedFilterOperators { get; } = new[] {FilterOperator.StartsWith};

        /// <inheritdoc />
        public string InternalName => nameof(this.Title);

        /// <inheritdoc />
        public override string TypeAsString => "Text";

        /// <inheritdoc />
        public bool Sortable { get; }

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException();}
        #endregion
    }
}
