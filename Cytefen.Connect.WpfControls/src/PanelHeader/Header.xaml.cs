/*
 * A collapsible panel header that shows a heading, optional help text and an expand/collapse icon,
 * all as dependency properties defaulting to null. It holds no expanded state itself: a mouse-up
 * on the header grid and a click on the collapse button both raise the same Click event, and the
 * owner decides what to toggle and which icon to set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.PanelHeader
{
    public partial class Header : UserControl
    {
        #region Dependency properties

        public static readonly DependencyProperty ExpandCollapseIconProperty = DependencyProperty.Register("ExpandCollapseIcon", typeof(ImageSource), typeof(Header), new PropertyMetadata(default(ImageSource)));
        public ImageSource ExpandCollapseIcon
        {
            get { return (ImageSource)GetValue(ExpandCollapseIconProperty); }
            set { SetValue(ExpandCollapseIconProperty,value); }
        }

       
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(Header), new PropertyMetadata(default(string)));

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty,value); }
        }


        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText", typeof(string), typeof(Header), new PropertyMetadata(default(string)));

        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty,value); }
        }


        #endregion
        /// <summary>
        /// The control's root content element uses the control as its DataContext, so XAML binds
        /// directly to HeaderText, HelpText and ExpandCollapseIcon.
        /// </summary>
        public Header()
        {
            InitializeComponent();
            var root = this.Content as FrameworkElement;
            if (root != null) root.DataContext = this;
        }

        #region Event to propogate

        /// <summary>
        /// Propogated event to action events of this contol
        /// </summary>
        public event RoutedEventHandler Click;
        #endregion
        /// <summary>
        /// Passes the grid's sender and MouseButtonEventArgs on unchanged; MouseButtonEventArgs
        /// derives from RoutedEventArgs, so it fits the RoutedEventHandler, and a subscriber can
        /// tell the two sources apart only by sender or by the type of e.
        /// </summary>
        private void GrdHeader_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(sender,e);
        }

        private void BtnCollapseRecommendation_OnClick(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(sender, e);
        }
    }
}
