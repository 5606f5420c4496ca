/*
 * Defines the web field "DocIcon" as a read-only field whose type string is also "DocIcon" and
 * whose title comes from Localize by its internal name.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Web.Fields
{
    using Localization;

    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Title calls Localize.GetValue("DocIcon") on each read; Sortable stays false and DefaultValue
    /// stays null because neither is assigned.
    /// </summary>
    class DocIconField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public string InternalName => "DocIcon";

        /// <inheritdoc />
        public override string TypeAsString => "DocIcon";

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
