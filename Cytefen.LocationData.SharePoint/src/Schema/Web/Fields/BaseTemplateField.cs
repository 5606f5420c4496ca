/*
 * Defines the web field "BaseTemplate" as a read-only, sortable Number field whose title comes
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
    /// Title calls Localize.GetValue("BaseTemplate") on each read. DefaultValue stays null because
    /// it is never assigned, while Sortable is fixed at true.
    /// </summary>
    class BaseTemplateField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public string InternalName => "BaseTemplate";

        /// <inheritdoc />
        public override string TypeAsString => "Number";

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public bool Sortable { get; } = true;

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
