/*
 * Defines the web field "Title" as a required, read-only, sortable Text field whose title comes
 * from Localize by its internal name.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Web.Fields
{
    using Localization;

    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// InternalName is nameof(this.Title), which yields "Title", so Title resolves as
    /// Localize.GetValue("Title") on each read. DefaultValue stays null because it is never
    /// assigned.
    /// </summary>
    class TitleField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public override bool Required { get; } = true;

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public string InternalName => nameof(this.Title);

        /// <inheritdoc />
        public override string TypeAsString => "Text";

        /// <inheritdoc />
        public bool Sortable { get; } = true;

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
