/*
 * Represents one search schema field as an IField. It is built either from explicit values or,
 * through CreateFromXml, from a field XML element whose name, type and three flag attributes it
 * reads, with the title resolved by LocalizationHelper. The type string then decides which refiner
 * operators the field offers. Filter operators are always an empty list, and ReadOnly starts true
 * for every instance unless internal code changes it.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    using JetBrains.Annotations;

    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;
    using Cytefen.Xml.Tools.ExtensionMethods;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    class SharePointSearchField : IField
    {
        #region Constructors and Destructors
        /// <summary>
        /// Leaves every flag false and ReadOnly true; CreateFromXml relies on this constructor and
        /// fills the rest through the internal setters.
        /// </summary>
        public SharePointSearchField() { }

        /// <summary>
        /// The three flags default to false, matching what CreateFromXml yields when an attribute
        /// reads as null.
        /// </summary>
        public SharePointSearchField(
            string internalName,
            string title,
            string typeAsString,
            bool retrievable = false,
            bool sortable = false,
            bool queryable = false)
        {
            this.InternalName = internalName;
            this.Title = title;
            this.TypeAsString = typeAsString;
            this.Retrievable = retrievable;
            this.Sortable = sortable;
            this.Queryable = queryable;
        }
        #endregion

        #region Implementation of IField
        /// <inheritdoc />
        public IReadOnlyList<FilterOperator> SupportedFilterOperators { get; } = new FilterOperator[0];

        /// <inheritdoc />
        public virtual bool ReadOnly { get; internal set; } = true;
        #endregion

        #region Public Properties
        /// <summary>Retrievable</summary>
        public bool Retrievable { get; internal set; }

        /// <summary>Sortable</summary>
        public bool Sortable { get; internal set; }

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <summary>Queryable</summary>
        public bool Queryable { get; internal set; }
        #endregion

        #region Implementation of IField

        /// <inheritdoc />
        public virtual IReadOnlyList<string> Choices { get; internal set; }

        /// <summary>
        /// Whether multiple values can be applied.
        /// </summary>
        public virtual bool AllowMultipleValues { get; }

        /// <inheritdoc />
        public string Title { get; internal set; }

        /// <inheritdoc />
        public string InternalName { get; internal set; }

        /// <inheritdoc />
        public string TypeAsString { get; internal set; }
        #endregion

        #region Implementation of IField

        /// <inheritdoc />
        public IReadOnlyList<RefinerOperator> SupportedRefinerOperators
        {
            // A new list is built on every read, so changing a returned list never affects the
            // field or other callers.
            get
            {
                // Cases match exactly and case-sensitively; a null type, or one cased differently
                // such as "text", skips all cases and reaches the default.
                switch (this.TypeAsString)
                {
                    case "Text":
                        return new List<RefinerOperator>
                               {
                                   RefinerOperator.StartsWith,
                                   RefinerOperator.Equals,
                                   RefinerOperator.NotEquals,
                                   RefinerOperator.Like
                               };
                    // Dates get pattern matching and range refinement, but no ordered comparisons.
                    case "DateTime":
                        return new List<RefinerOperator>
                               {
                                   RefinerOperator.Like,
                                   RefinerOperator.DateRange
                               };
                    // Numbers get the four ordered comparisons plus DateRange, five operators in
                    // all.
                    case "Number":
                        return new List<RefinerOperator>
                               {
                                   RefinerOperator.LessThan,
                                   RefinerOperator.GreaterThanOrEquals,
                                   RefinerOperator.GreaterThan,
                                   RefinerOperator.LessThanOrEquals,
                                   RefinerOperator.DateRange
                               };
                }

                // Any other type, for example "Boolean", "Note" or null, yields the single
                // operator Like.
                return new List<RefinerOperator>
                       {
                           RefinerOperator.Like,
                       };
            }
        }

        /// <inheritdoc />
        public virtual bool Required { get; internal set; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer() { throw new NotImplementedException(); }
        #endregion

        #region Methods
        /// <summary>
        /// A GetAttributeValueAsBool result of null becomes false through GetValueOrDefault.
        /// Properties the element doesn't set, such as Required and Choices, keep their defaults.
        /// </summary>
        internal static SharePointSearchField CreateFromXml(XElement fieldXml)
        {
            // No culture is passed, so the title uses CurrentUICulture when the element carries
            // localized values.
            var field = new SharePointSearchField
                        {
                            InternalName = fieldXml.GetAttributeValueAsString(XmlNames.Name),
                            Title = LocalizationHelper.GetLocalizedTitle(fieldXml),
                            TypeAsString = fieldXml.GetAttributeValueAsString(XmlNames.TypeAsString),
                            Retrievable = fieldXml.GetAttributeValueAsBool(XmlNames.Retrievable).GetValueOrDefault(),
                            Sortable = fieldXml.GetAttributeValueAsBool(XmlNames.Sortable).GetValueOrDefault(),
                            Queryable = fieldXml.GetAttributeValueAsBool(XmlNames.Queryable).GetValueOrDefault(),
                        };
            return field;
        }
        #endregion

        /// <summary>
        /// Holds the attribute names read from the field element; nameof makes each string equal to
        /// its identifier, and the title keys live in LocalizationHelper's own XmlNames.
        /// </summary>
        static class XmlNames
        {
            #region Constant Fields
            [NotNull]
            public const string Name = nameof(Name);

            [NotNull]
            public const string TypeAsString = nameof(TypeAsString);

            [NotNull]
            public const string Retrievable = nameof(Retrievable);

            [NotNull]
            public const string Sortable = nameof(Sortable);

            [NotNull]
            public const string Queryable = nameof(Queryable);
            #endregion
        }
    }
}
