/*
 * Forwards a selection change from its XAML to the host through FilterSelectionChange, passing on
 * the original sender and arguments; with no subscriber, the change is dropped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Cytefen.Connect.WpfControls.LoggedEmailDetail
{
    /// <summary>
    /// Interaction logic for Filter.xaml
    /// </summary>
    public partial class Filter : UserControl
    {
        public event RoutedEventHandler FilterSelectionChange;

        public Filter()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        private void MenuFilter_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterSelectionChange?.Invoke(sender, e);
        }
    }

    
}
