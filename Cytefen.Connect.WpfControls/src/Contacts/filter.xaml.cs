/*
 * Code-behind for a filter menu control: a selection change in the menu is re-raised as
 * FilterSelectionChange with the menu as sender, and Root's data context is the control itself.
 */
using System.Windows.Controls;
using System.Windows;

namespace Cytefen.Connect.WpfControls.Contacts
{
    /// <summary>
    /// Interaction logic for Filter.xaml
    /// </summary>
    public partial class Filter
    {
        public event RoutedEventHandler FilterSelectionChange;

        public Filter()
        {
            this.InitializeComponent();
            this.Root.DataContext = this;
        }

        private void MenuFilter_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.FilterSelectionChange?.Invoke(sender, e);
        }
    }
}
