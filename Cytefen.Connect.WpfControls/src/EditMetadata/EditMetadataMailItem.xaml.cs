/*
 * Displays one email's status from the EmailStatusDataContainer dependency property, together with
 * a collection of attachment items. Root's DataContext is the control itself. Releasing the left
 * mouse button over the email grid calls the container's Selected handler.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.WpfControls.EditMetadata
{
    public partial class EditMetadataMailItem : UserControl
    {
        public static readonly DependencyProperty EmailStatusDataContainerProperty =
            DependencyProperty.Register(nameof(EmailStatusDataContainer),
                typeof(IEmailStatusDataContainer),
                typeof(EditMetadataMailItem),
                new PropertyMetadata(null));

        /// <summary>
        /// Created once per control and never replaced. Callers add and remove items, and bound
        /// lists update through the collection's change notifications.
        /// </summary>
        public ObservableCollection<IEditMetadataAttachment> AttachmentItems { get; } =
            new ObservableCollection<IEditMetadataAttachment>();

        public EditMetadataMailItem()
        {
            InitializeComponent();

            Root.DataContext = this;
        }

        public IEmailStatusDataContainer EmailStatusDataContainer
        {
            get => (IEmailStatusDataContainer)GetValue(EmailStatusDataContainerProperty);

            set => SetValue(EmailStatusDataContainerProperty, value);
        }

        private void EditMetadata_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void EmailGrid_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // EmailStatusDataContainer must be set before a click. A null Selected handler is
            // skipped.
            EmailStatusDataContainer.Selected?.Invoke(sender, e);
        }
    }
}
