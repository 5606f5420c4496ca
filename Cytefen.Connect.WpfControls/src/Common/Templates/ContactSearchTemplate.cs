using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common.Templates
{
    /// <summary>
    /// A contact search field of a form (case, company). The search box's DataContext is this template, so the host reaches the field through
    /// ContactSearchObject.
    /// </summary>
    public class ContactSearchTemplate : UserControl
    {
        public static readonly DependencyProperty ContactSearchObjectProperty = DependencyProperty.Register(
            nameof(ContactSearchObject), typeof(IContactSearchObject), typeof(ContactSearchTemplate), new PropertyMetadata(default(IContactSearchObject)));

        public ContactSearchTemplate()
        {
            Content = new Telerik.Windows.Controls.RadAutoCompleteBox { DataContext = this };
        }

        public IContactSearchObject ContactSearchObject
        {
            get => (IContactSearchObject)GetValue(ContactSearchObjectProperty);
            set => SetValue(ContactSearchObjectProperty, value);
        }
    }
}
