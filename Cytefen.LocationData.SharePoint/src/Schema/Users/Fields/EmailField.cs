/*
 * Defines the user field "Email" as a read-only Text field with no filter operators and a title
 * looked up through Localize by its internal name.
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
    /// Unlike the user Description field, it doesn't override Required. Title calls
    /// Localize.GetValue("Email") on each read; Sortable stays false and DefaultValue stays null
    /// because neither is assigned.
    /// </summary>
    class EmailField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public string InternalName => "Email";

        /// <inheritdoc />
        public override string TypeAsString => "Text";

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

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
