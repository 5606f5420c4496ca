/*
 * Defines the web field "WebTemplate" as a read-only, sortable Text field.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Web.Fields
{
    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Title returns the internal name unchanged rather than a Localize lookup, so it is
    /// "WebTemplate" in every culture. DefaultValue stays null because it is never assigned.
    /// </summary>
    class WebTemplateField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => this.InternalName;

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public bool Sortable { get; } = true;

        /// <inheritdoc />
        public string InternalName => "WebTemplate";

        /// <inheritdoc />
        public override string TypeAsString => "Text";

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
