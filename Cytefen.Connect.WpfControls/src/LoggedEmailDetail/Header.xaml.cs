/*
 * Holds a sender name and a conversation topic as dependency properties, both null by default, and
 * lets its XAML bind to them by making itself the data context of Root.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.LoggedEmailDetail
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl
    {
        public static readonly DependencyProperty FromUserProperty = DependencyProperty.Register("FromUser", typeof(string), typeof(Header), new PropertyMetadata(null));
        public static readonly DependencyProperty ConversationTopicProperty = DependencyProperty.Register("ConversationTopic", typeof(string), typeof(Header), new PropertyMetadata(null));

        public Header()
        {
            InitializeComponent();
            // Setting DataContext on Root rather than on the control itself leaves the control's
            // own DataContext inherited from the host, so the host's bindings to FromUser and
            // ConversationTopic still resolve there.
            Root.DataContext = this;
        }

        public string FromUser
        {
            get => (string)GetValue(FromUserProperty);
            set => SetValue(FromUserProperty, value);
        }

        public string ConversationTopic
        {
            get => (string)GetValue(ConversationTopicProperty);
            set => SetValue(ConversationTopicProperty, value);
        }
    }
}
