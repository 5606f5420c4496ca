/*
 * A user control that holds an attachment count and a names string as dependency properties, so a
 * host can set or bind them; the constructor makes the control itself the data context of the
 * element named Root, which lets the XAML inside bind to those two values.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.LoggedEmailDetail
{
    /// <summary>
    /// Interaction logic for Attachments.xaml
    /// </summary>
    public partial class Attachments : UserControl
    {
        /// <summary>
        /// The count starts at 0 and the names at null, so bindings show those values until a host
        /// sets them.
        /// </summary>
        public static readonly DependencyProperty AttachmentCountProperty = DependencyProperty.Register("AttachmentCount", typeof(int), typeof(Attachments), new PropertyMetadata(0));
        public static readonly DependencyProperty AttachmentsNamesProperty = DependencyProperty.Register("AttachmentsNames", typeof(string), typeof(Attachments), new PropertyMetadata(null));

        public Attachments()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        public int AttachmentCount
        {
            get => (int)GetValue(AttachmentCountProperty);
            set => SetValue(AttachmentCountProperty, value);
        }
        public string AttachmentsNames
        {
            get => (string)GetValue(AttachmentsNamesProperty);
            set => SetValue(AttachmentsNamesProperty, value);
        }
    }
}
