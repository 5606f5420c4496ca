using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common.Templates
{
    /// <summary>
    /// A people picker field of a form (case). The search box's DataContext is this template, so the host reaches the field through
    /// PeoplePickerObject.
    /// </summary>
    public class PeoplePickerTemplate : UserControl
    {
        public static readonly DependencyProperty PeoplePickerObjectProperty = DependencyProperty.Register(
            nameof(PeoplePickerObject), typeof(IPeoplePickerObject), typeof(PeoplePickerTemplate), new PropertyMetadata(default(IPeoplePickerObject)));

        public PeoplePickerTemplate()
        {
            Content = new Telerik.Windows.Controls.RadAutoCompleteBox { DataContext = this };
        }

        public IPeoplePickerObject PeoplePickerObject
        {
            get => (IPeoplePickerObject)GetValue(PeoplePickerObjectProperty);
            set => SetValue(PeoplePickerObjectProperty, value);
        }
    }
}
