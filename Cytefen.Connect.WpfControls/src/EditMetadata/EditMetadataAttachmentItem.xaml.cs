/*
 * Displays one attachment given through the EditMetadataAttachment dependency property. Root's
 * DataContext is the control, so the XAML binds to that property. Releasing the left mouse button
 * over the attachment grid calls the attachment's Selected handler, with the grid as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.WpfControls.EditMetadata
{
    public partial class EditMetadataAttachmentItem : UserControl
    {
        public static readonly DependencyProperty EditMetadataAttachmentProperty =
            DependencyProperty.Register(nameof(EditMetadataAttachment),
                typeof(IEditMetadataAttachment),
                typeof(EditMetadataAttachmentItem),
                new PropertyMetadata(null));

        public EditMetadataAttachmentItem()
        {
            InitializeComponent();

            Root.DataContext = this;
        }

        public IEditMetadataAttachment EditMetadataAttachment
        {
            get => (IEditMetadataAttachment)GetValue(EditMetadataAttachmentProperty);

            set => SetValue(EditMetadataAttachmentProperty, value);
        }

        private void AttachmentGrid_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // EditMetadataAttachment must be set before a click, or this throws. A null Selected
            // handler is skipped.
            EditMetadataAttachment.Selected?.Invoke(sender, e);
        }
    }
}
