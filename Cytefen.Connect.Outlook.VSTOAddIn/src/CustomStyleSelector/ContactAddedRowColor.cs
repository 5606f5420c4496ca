using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;

namespace Cytefen.Connect.Outlook.VSTOAddIn.CustomStyleSelector
{
    /// <summary>
    /// Holds logic for styling contact added in data grid.
    /// </summary>
    public class ContactAddedRowColor : StyleSelector
    {
        /// <summary>
        /// Selecting contact added style.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The type check guards the cast: a DialogNotInContactModel is read through
            // INotInContactPopUp, so only items of that type reach IsAdded.
            if (item is DialogNotInContactModel 
                && (item as INotInContactPopUp).IsAdded)
            {
                return ContactAddedStyle;
            }

            // Null means no selected style, so rows not yet added keep the grid's normal styling.
            return null;
        }

        /// <summary>
        /// The style applied to rows of added contacts.
        /// </summary>
        public Style ContactAddedStyle { get; set; }
    }
}
