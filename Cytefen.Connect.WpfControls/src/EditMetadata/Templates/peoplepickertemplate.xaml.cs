/*
 * Code-behind for a people picker template bound to an IPeoplePickerObject, which supplies both
 * the data and the callbacks. Each handler is wired from the markup and forwards its event to the
 * matching delegate on that object, so the behaviour lives in the object rather than here.
 * PeoplePickerObject must be set before any event arrives, since every handler reads a member of
 * it.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    /// <summary>
    /// Interaction logic for PeoplePickerTemplate.xaml
    /// </summary>
    public partial class PeoplePickerTemplate
    {
        public static readonly DependencyProperty PeoplePickerObjectProperty = DependencyProperty.Register(
            "PeoplePickerObject", typeof(IPeoplePickerObject), typeof(PeoplePickerTemplate), new PropertyMetadata(default(IPeoplePickerObject)));

        public IPeoplePickerObject PeoplePickerObject
        {
            get
            {
                return (IPeoplePickerObject)GetValue(PeoplePickerObjectProperty);
            }
            set
            {

                SetValue(PeoplePickerObjectProperty, value);
            }
        }
        public PeoplePickerTemplate()
        {
            this.InitializeComponent();
            Root.DataContext = this;
        }

        /// <summary>
        /// The callback runs first, while the selection and the typed text are still in place; then
        /// the dropdown closes and the text is cleared for the next entry.
        /// </summary>
        private void ComboCompany_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.PeoplePickerObject.OnUserSelected?.Invoke(sender, e);
            (sender as ComboBox).IsDropDownOpen = false;
            (sender as ComboBox).Text = string.Empty;
        }

        /// <summary>
        /// After the key callback runs, the dropdown is forced open so results stay visible while
        /// the user types.
        /// </summary>
        private void ComboCompany_KeyUp(object sender, KeyEventArgs e)
        {
            this.PeoplePickerObject.OnKeyUp?.Invoke(sender, e);

            (sender as ComboBox).IsDropDownOpen = true;
        }

        private void PART_DeleteTagButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The button's data context is taken as the IUser to delete; a context that is not an
            // IUser gives null, which is still sent with the picker object.
            var currentUser = (sender as Button).DataContext as IUser;
            var peoplePickerObj = this.PeoplePickerObject;
            var eventArgs = new UserDeleteEventArgs(currentUser, peoplePickerObj);
            this.PeoplePickerObject.OnUserDeleted?.Invoke(sender, eventArgs);
        }

        private void ComboCompany_OnGotFocus(object sender, RoutedEventArgs e)
        {
            this.PeoplePickerObject.OnGotFocus?.Invoke(sender, e);
        }

        private void ComboCompany_OnLostFocus(object sender, RoutedEventArgs e)
        {
            this.PeoplePickerObject.OnLostFocus?.Invoke(sender, e);
        }

        private void RadAutoCompleteBox_KeyDown(object sender, KeyEventArgs e)
        {
            this.PeoplePickerObject.OnKeyDown?.Invoke(sender, e);
        }

        private void RadAutoCompleteBox_SearchTextChanged(object sender, EventArgs e)
        {
            this.PeoplePickerObject.SearchTextChanged?.Invoke(sender, e);
        }


        private void OnAutoCompleteBoxPopulating(object sender, Telerik.Windows.Controls.CancelRoutedEventArgs e)
        {
            // Setting IsHandled on the picker object cancels the autocomplete box's own population
            // of suggestions.
            e.Cancel = this.PeoplePickerObject.IsHandled;
        }

        private void AutoCompleteBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.PeoplePickerObject.OnSelectionChanged?.Invoke(sender, e);
        }
    }
}
