/*
 * Defines the user field "LoginName" as a read-only Text field with no filter operators, whose
 * title comes from Localize by its internal name.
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
    /// SharePointUserSchemaProvider lists it among the user fields, but DisplayView does not
    /// include it. Title calls Localize.GetValue("LoginName") on each read; Sortable stays false
    /// and DefaultValue stays null because neither is assigned.
    /// </summary>
    class LoginNameField : BaseSharePointField, IField
    {
        #region Implementation of IField

        /// <inheritdoc />
        public string Title => Localize.GetValue(this.InternalName);

        /// <inheritdoc />
        public string InternalName => "LoginName";

        /// <inheritdoc />
        public override string TypeAsString => "Text";

        /// <inheritdoc />
        public bool Sortable { get; }

        /// <inheritdoc />
        public override bool ReadOnly { get; } = true;

        /// <inheritdoc />
        public override IReadOnlyList<FilterOperator> SupportedFilterOperators { get; } = new FilterOperator[0];

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion
    }
}
