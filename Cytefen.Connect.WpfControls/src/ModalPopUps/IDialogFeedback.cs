namespace Cytefen.Connect.WpfControls.ModalPopUps
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="IDialogFeedback" />
    /// </summary>
    public interface IDialogFeedback
    {
        /// <summary>
        /// Gets or sets the ProductRatingItemCollection
        /// </summary>
        List<string> ProductRatingItemCollection { get; set; }

        /// <summary>
        /// Gets or sets the SupportRatingItemCollection
        /// </summary>
        List<string> SupportRatingItemCollection { get; set; }

        /// <summary>
        /// Gets or sets the ProductRatingItemValue
        /// </summary>
        double ProductRatingItemValue { get; set; }

        /// <summary>
        /// Gets or sets the SupportRatingItemValue
        /// </summary>
        double SupportRatingItemValue { get; set; }

        /// <summary>
        /// Gets or sets the Comments
        /// </summary>
        string Comments { get; set; }

        /// <summary>
        /// Gets or sets the Suggestions
        /// </summary>
        string Suggestions { get; set; }

        /// <summary>
        /// Gets or sets the ErrorText
        /// </summary>
        string ErrorText { get; set; }
    }
}
