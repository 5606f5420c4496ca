/*
 * Defines the web field "Description" as a read-only Note field with no filter operators and a
 * title looked up through Localize by its internal name.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Web.Fields
{
    using Localization;

    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// SupportedFilterOperators is expression-bodied, so each read allocates a new empty array,
    /// unlike the user Description field, which stores one. Sortable stays false and DefaultValue
    /// stays null.
    /// </summary>
    class DescriptionField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public string InternalName => "Description";

        /// <inheritdoc />
        public override string TypeAsString => "Note";

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public override IReadOnlyList<FilterOperator> SupportedFilterOperators => new FilterOperator[0];

        /// <inheritdoc />
        public bool Sortable { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
