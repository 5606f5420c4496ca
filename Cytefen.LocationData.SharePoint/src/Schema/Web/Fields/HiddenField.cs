/*
 * Defines the web field "Hidden" as a read-only Boolean field.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Web.Fields
{
    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Title returns the internal name itself, not a Localize lookup, so it reads "Hidden" in every
    /// culture. Sortable stays false and DefaultValue stays null because neither is assigned.
    /// </summary>
    class HiddenField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => this.InternalName;

        /// <inheritdoc />
        public string InternalName => "Hidden";

        /// <inheritdoc />
        public override string TypeAsString => "Boolean";

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public bool Sortable { get; }

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
