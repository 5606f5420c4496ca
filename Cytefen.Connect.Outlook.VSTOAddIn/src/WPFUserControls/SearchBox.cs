/*
 * Builds a search box in code: a DockPanel with the navigate, sort and filter buttons docked right
 * and a text box filling the rest. Each button's Visibility is bound to one of the control's
 * dependency properties, and the text box is bound two-way to SearchTermText. A click on the
 * navigate button is raised as ButtonNavigateClick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The home screen's search box: the search term and the navigate, sort and filter-menu buttons whose
    /// visibility the container switches (TopBarAndContainer, CytefenAdxOlForm.NotificationsAndViews).
    /// Written from its callers: the first commit holds no view for it.
    /// </summary>
    public class SearchBox : UserControl
    {
        /// <summary>
        /// Defaults to an empty string rather than null, and binds two-way by default, so a
        /// parent's binding gets typed text back without setting Mode.
        /// </summary>
        public static readonly DependencyProperty SearchTermTextProperty = DependencyProperty.Register(
            nameof(SearchTermText), typeof(string), typeof(SearchBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// All three visibility properties default to Visible; setting one to Collapsed hides its
        /// button through the binding made in Bound.
        /// </summary>
        public static readonly DependencyProperty ButtonNavigateVisibilityProperty = DependencyProperty.Register(
            nameof(ButtonNavigateVisibility), typeof(Visibility), typeof(SearchBox), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ButtonSortVisibilityProperty = DependencyProperty.Register(
            nameof(ButtonSortVisibility), typeof(Visibility), typeof(SearchBox), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MenuSearchFilterVisibilityProperty = DependencyProperty.Register(
            nameof(MenuSearchFilterVisibility), typeof(Visibility), typeof(SearchBox), new PropertyMetadata(Visibility.Visible));

        public SearchBox()
        {
            var panel = new DockPanel();
            var navigateButton = new Button { Content = "..." };
            // The click is passed on with the button as sender, not the SearchBox.
            navigateButton.Click += (sender, e) => ButtonNavigateClick?.Invoke(sender, e);
            // DockPanel docks children in the order they are added, so navigate sits rightmost,
            // then sort, then filter. The text box, added last, fills the remaining width.
            panel.Children.Add(Bound(navigateButton, ButtonNavigateVisibilityProperty, Dock.Right));
            panel.Children.Add(Bound(new Button { Content = "\u2195" }, ButtonSortVisibilityProperty, Dock.Right));
            panel.Children.Add(Bound(new Button { Content = "\u25BE" }, MenuSearchFilterVisibilityProperty, Dock.Right));
            var text = new TextBox();
            // PropertyChanged updates SearchTermText on every keystroke, so SearchPanel's Enter
            // handler reads the current text rather than the text from the last focus change.
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(SearchTermText)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            panel.Children.Add(text);
            Content = panel;
        }

        /// <summary>Raised by the navigate button (TopBarAndContainer.ucSearch_ButtonNavigateClick).</summary>
        public event RoutedEventHandler ButtonNavigateClick;

        public string SearchTermText
        {
            get => (string)GetValue(SearchTermTextProperty);
            set => SetValue(SearchTermTextProperty, value);
        }

        public Visibility ButtonNavigateVisibility
        {
            get => (Visibility)GetValue(ButtonNavigateVisibilityProperty);
            set => SetValue(ButtonNavigateVisibilityProperty, value);
        }

        public Visibility ButtonSortVisibility
        {
            get => (Visibility)GetValue(ButtonSortVisibilityProperty);
            set => SetValue(ButtonSortVisibilityProperty, value);
        }

        public Visibility MenuSearchFilterVisibility
        {
            get => (Visibility)GetValue(MenuSearchFilterVisibilityProperty);
            set => SetValue(MenuSearchFilterVisibilityProperty, value);
        }

        private FrameworkElement Bound(FrameworkElement element, DependencyProperty visibility, Dock dock)
        {
            DockPanel.SetDock(element, dock);
            // The binding path is the registered name, which matches the CLR property through
            // nameof. With Source set to this, it works whatever the DataContext is.
            element.SetBinding(VisibilityProperty, new Binding(visibility.Name) { Source = this });
            return element;
        }
    }
}
