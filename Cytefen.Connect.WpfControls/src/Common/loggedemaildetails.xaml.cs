/*
 * Code-behind for a control that shows a logged email through its LoggedEmailViewModel property
 * and passes its clicks, mouse presses and folder drops outward as public events. Each private
 * handler is wired from the markup and re-raises one event with the original sender and arguments,
 * so subscribers see the inner element as sender, not this control. The control does no work of
 * its own on these events, and nothing happens if no one subscribes.
 */
using Cytefen.Connect.WpfControls.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// Interaction logic for LoggedEmailDetails.xaml
    /// </summary>
    public partial class LoggedEmailDetails
    {
        public event RoutedEventHandler EditMetadataClick;
        public event MouseButtonEventHandler OnMouseLeftButtonUp;
        public event MouseButtonEventHandler FolderMouseLeftButtonDown;
        public event RoutedEventHandler LoggedEmailOpenClick;
        public event RoutedEventHandler CopyFolderPathClick;
        public event DragEventHandler FolderDrop;


        /// <summary>
        /// Registered as a dependency property so the owner can bind a view model to it; the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty LoggedEmailViewModelProperty = DependencyProperty.Register(
            "LoggedEmailViewModel", typeof(ILoggedEmailViewModel), typeof(LoggedEmailDetails), new PropertyMetadata(default(ILoggedEmailViewModel)));

        public ILoggedEmailViewModel LoggedEmailViewModel
        {
            get
            {
                return (ILoggedEmailViewModel)GetValue(LoggedEmailViewModelProperty);
            }
            set
            {

                SetValue(LoggedEmailViewModelProperty, value);
            }
        }


        public LoggedEmailDetails()
        {
            this.InitializeComponent();
            // Only the inner Root gets this control as data context, so the markup binds to the
            // control's own properties while the control's inherited context stays the parent's.
            Root.DataContext = this;
        }



        private void EditConversationMetadata_OnClick(object sender, RoutedEventArgs e)
        {
            this.EditMetadataClick?.Invoke(sender, e);
        }

        private void LoggedEmail_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.OnMouseLeftButtonUp?.Invoke(sender, e);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            this.LoggedEmailOpenClick?.Invoke(sender, e);
        }

        private void RootFolder_OnDrop(object sender, DragEventArgs e)
        {
            FolderDrop?.Invoke(sender, e);
        }

        private void RootFolder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FolderMouseLeftButtonDown?.Invoke(sender, e);
        }

        private void CopyFolderPath_Click(object sender, RoutedEventArgs e)
        {
            CopyFolderPathClick?.Invoke(sender, e);
        }
    }
}
