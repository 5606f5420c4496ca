/*
 * A user control that shows a mail status as a header, a description and an icon. The three values
 * are dependency properties that default to null, and the constructor points the XAML root at the
 * control so its markup binds to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.MailStatusText
{
    /// <summary>
    /// Interaction logic for MailStatusText.xaml
    /// </summary>
    public partial class MailStatusText : UserControl
    {
        #region Dependency properties

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(MailStatusText), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(MailStatusText), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty MailIconProperty = DependencyProperty.Register("MailIcon", typeof(ImageSource), typeof(MailStatusText), new PropertyMetadata(default(ImageSource)));

        #endregion
        /// <summary>
        /// The control's root content element uses the control as its DataContext, so the XAML binds
        /// directly to Header, Description and MailIcon.
        /// </summary>
        public MailStatusText()
        {
            InitializeComponent();
            // Setting DataContext on the root rather than on the control keeps the control's own
            // DataContext inherited from its parent, so bindings a host places on Header or
            // Description still resolve against the host's data. If Content is not a
            // FrameworkElement, no DataContext is set.
            var root = this.Content as FrameworkElement;
            if (root != null) root.DataContext = this;
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty,value); }
        }
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty,value); }
        }
        public ImageSource MailIcon
        {
            get { return (ImageSource)GetValue(MailIconProperty); }
            set { SetValue(MailIconProperty,value); }
        }
    }
}
