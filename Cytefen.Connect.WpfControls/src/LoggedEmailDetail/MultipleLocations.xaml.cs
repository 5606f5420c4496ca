/*
 * Holds a list of location strings and a visibility for the section that shows them, both as
 * dependency properties, and makes itself the data context of Root so its XAML can bind to them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.LoggedEmailDetail
{
    /// <summary>
    /// Interaction logic for MultipleLocations.xaml
    /// </summary>
    public partial class MultipleLocations : UserControl
    {
        /// <summary>
        /// Starts as Visible, so the section shows unless a host hides it.
        /// </summary>
        public static readonly DependencyProperty MultipleLocationsVisibilityProperty = DependencyProperty.Register("MultipleLocationsVisibility", typeof(Visibility), typeof(MultipleLocations), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// The default is null, so no items show until a list is set; because the type is a plain
        /// List&lt;string&gt;, adding to or removing from a list that is already set raises no
        /// property change, and only assigning a new list does.
        /// </summary>
        public static readonly DependencyProperty LocationsProperty = DependencyProperty.Register("Locations", typeof(List<string>), typeof(MultipleLocations), new PropertyMetadata(null));


        public MultipleLocations()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        public Visibility MultipleLocationsVisibility
        {
            get => (Visibility)GetValue(MultipleLocationsVisibilityProperty);
            set => SetValue(MultipleLocationsVisibilityProperty, value);
        }

        public List<string> Locations
        {
            get => (List<string>)GetValue(LocationsProperty);
            set => SetValue(LocationsProperty, value);
        }
    }
}
