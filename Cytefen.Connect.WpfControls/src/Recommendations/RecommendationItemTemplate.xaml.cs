/*
 * A user control that displays one IRecommendationItem and can be flagged IsDisabled, which
 * defaults to false. Its markup binds to these properties through Root's DataContext, and it
 * re-raises drops, left mouse presses and upload-button clicks from its inner elements as its own
 * events, passing the inner sender and arguments through unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.Recommendations
{
    public partial class RecommendationItemTemplate : UserControl
    {
        public static readonly DependencyProperty RecommendationItemProperty =
            DependencyProperty.Register(
                "RecommendationItem",
                typeof(IRecommendationItem),
                typeof(RecommendationItemTemplate));

        public static readonly DependencyProperty IsDisabledProperty = DependencyProperty.Register("IsDisabled", typeof(bool), typeof(RecommendationItemTemplate), new PropertyMetadata(default(bool)));


        public RecommendationItemTemplate()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        /// <summary>
        /// Gets or sets the recommendation containing the information to display.
        /// </summary>
        public IRecommendationItem RecommendationItem
        {
            get { return (IRecommendationItem)GetValue(RecommendationItemProperty); }
            set { SetValue(RecommendationItemProperty, value); }
        }

        public bool IsDisabled
        {
            get { return (bool) GetValue(IsDisabledProperty); }
            set { SetValue(IsDisabledProperty,value); }
        }

        /// <summary>
        /// Shares its name with UIElement.Drop and hides it: subscribing through a
        /// RecommendationItemTemplate reference gets only what RootFolder_OnDrop forwards, while
        /// subscribing through a UIElement reference gets the ordinary routed event.
        /// </summary>
        public  event  DragEventHandler Drop;


        private void RootFolder_OnDrop(object sender, DragEventArgs e)
        {
            Drop?.Invoke(sender,e);
        }

        public event MouseButtonEventHandler MouseLeftButtonDown;

        private void RootFolder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MouseLeftButtonDown?.Invoke(sender,e);
        }

        public event RoutedEventHandler UploadButtonClick;

        private void UploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            UploadButtonClick?.Invoke(sender,e);
        }
    }
   
}
