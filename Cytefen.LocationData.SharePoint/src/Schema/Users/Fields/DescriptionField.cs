/*
 * Defines the user field "Description" as a read-only, required Text field with no filter
 * operators, whose title comes from Localize by its internal name.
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
    /// Title calls Localize.GetValue("Description") on every read rather than storing a result.
    /// Sortable stays false and DefaultValue stays null because neither is ever assigned. Among the
    /// user fields shown, this is the only one marked Required.
    /// </summary>
    class DescriptionField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public string InternalName => "Description";

        /// <inheritdoc />
        public override string TypeAsString => "Text";

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public override bool Required { get; } = true;

        /// <inheritdoc />
        public bool Sortable { get; }

        /// <inheritdoc />
        public override IReadOnlyList<FilterOperator> SupportedFilterOperators { get; } = new FilterOperator[0];

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
