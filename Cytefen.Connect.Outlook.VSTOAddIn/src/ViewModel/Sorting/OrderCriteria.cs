namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting
{
    using Cytefen.LocationData.Abstraction.Schema.Information;
    using Cytefen.LocationData.Query;

    /// <summary>
    /// Order by criteria for sorting logic
    /// </summary>
    internal class OrderCriteria
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderCriteria"/> class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="order">The order.</param>
        public OrderCriteria(IField field, SortOrder order)
        {
            // Field is not null-checked here, but OrderByList reads Field.InternalName, so a null
            // field fails there.
            Field = field;
            Order = order;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderCriteria"/> class.
        /// </summary>
        public OrderCriteria()
        {

        }

        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>
        /// The field.
        /// </value>
        public IField Field { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        public SortOrder Order { get; set; }
    }
}
