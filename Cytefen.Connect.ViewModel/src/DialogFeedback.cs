/*
 * Holds what a feedback dialog collects: the options offered for product and support ratings, the
 * chosen rating values, free-text comments and suggestions, and an error message. Every property
 * stores its value and raises PropertyChanged on each assignment, even when the value is
 * unchanged. Nothing here validates, converts or links the values to one another.
 */
using System.Collections.Generic;
using Cytefen.Connect.WpfControls.ModalPopUps;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Dialog Feeback dialog
    /// </summary>
    public class DialogFeedback : BaseViewModel, IDialogFeedback
    {
        #region Fields

        /// <summary>
        /// Options shown for choosing a rating. The chosen ratings are kept separately as numbers
        /// in the two double fields below.
        /// </summary>
        private List<string> _productRatingItemCollection;
        private List<string> _supportRatingItemCollection;
        /// <summary>
        /// Stays 0 until a rating is assigned; nothing here checks it against the option lists.
        /// </summary>
        private double _productRatingItemValue;
        private double _supportRatingItemValue;
        /// <summary>
        /// Free text held exactly as entered; empty, null or long input is not checked here.
        /// </summary>
        private string _comments;
        private string _suggestions;
        /// <summary>
        /// Filled by whoever uses this dialog; nothing in this class sets it.
        /// </summary>
        private string _errorText;

        #endregion

        /// <summary>
        /// Product rating
        /// </summary>
        public List<string> ProductRatingItemCollection
        {
            get => _productRatingItemCollection;
            set
            {
                _productRatingItemCollection = value;
                SignalPropertyChanged(nameof(ProductRatingItemCollection));
            }
        }
        /// <summary>
        /// support rating
        /// </summary>
        public List<string> SupportRatingItemCollection
        {
            get => _supportRatingItemCollection;
            set
            {
                _supportRatingItemCollection = value;
                SignalPropertyChanged(nameof(SupportRatingItemCollection));
            }
        }
        /// <summary>
        /// product rating value
        /// </summary>
        public double ProductRatingItemValue
        {
            get => _productRatingItemValue;
            set
            {
                _productRatingItemValue = value;
                SignalPropertyChanged(nameof(ProductRatingItemValue));
            }
        }
        /// <summary>
        /// support rating value
        /// </summary>
        public double SupportRatingItemValue
        {
            get => _supportRatingItemValue;
            set
            {
                _supportRatingItemValue = value;
                SignalPropertyChanged(nameof(SupportRatingItemValue));
            }
        }
        /// <summary>
        /// comments
        /// </summary>
        public string Comments
        {
            get => _comments;
            set
            {
                _comments = value;
                SignalPropertyChanged(nameof(Comments));
            }
        }
        /// <summary>
        /// suggestions
        /// </summary>
        public string Suggestions
        {
            get => _suggestions;
            set
            {
                _suggestions = value;
                SignalPropertyChanged(nameof(Suggestions));
            }
        }
        /// <summary>
        /// error Text
        /// </summary>
        public string ErrorText
        {
            get => _errorText;
            set
            {
                _errorText = value;
                SignalPropertyChanged(nameof(ErrorText));
            }
        }
    }
}
