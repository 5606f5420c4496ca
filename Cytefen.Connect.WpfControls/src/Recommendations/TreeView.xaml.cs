/*
 * A user control that shows an IFolderName and forwards its folder actions (open, open in browser,
 * copy path, pin, upload, drop and mouse down) to matching events on itself, passing each inner
 * sender and arguments on unchanged. The handlers here do nothing but raise these events, so the
 * actions themselves are carried out by the subscribers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.Recommendations
{
    public partial class TreeView : UserControl
    {
        public static readonly DependencyProperty FolderNameProperty =
            DependencyProperty.Register(
                "FolderName",
                typeof(IFolderName),
                typeof(TreeView));

        public TreeView()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        public IFolderName FolderName
        {
            get { return (IFolderName)GetValue(FolderNameProperty); }
            set { SetValue(FolderNameProperty, value); }
        }

        public event RoutedEventHandler FolderOpenClick;
        public event RoutedEventHandler CopyFolderPathClick;
        public event RoutedEventHandler FolderOpenInBrowserClick;
        public event RoutedEventHandler FolderPinnedClick;
        public event RoutedEventHandler UploadButtonClick;
        /// <summary>
        /// Drop and MouseDown hide the UIElement events of the same names, so only subscribers
        /// holding a TreeView reference receive the forwarded calls.
        /// </summary>
        public event DragEventHandler Drop;
        public event MouseButtonEventHandler MouseDown;
    

        private void Folder_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDown?.Invoke(sender,e);
        }
        private void Folder_OnDrop(object sender, DragEventArgs e)
        {
            Drop?.Invoke(sender,e);
        }

        private void Folder_OpenInBrowser_Click(object sender, RoutedEventArgs e)
        {
            FolderOpenInBrowserClick?.Invoke(sender,e);
        }

        private void Folder_Open_Click(object sender, RoutedEventArgs e)
        {
            FolderOpenClick?.Invoke(sender,e);
        }

        private void Folder_Copy_Click(object sender, RoutedEventArgs e)
        {
            CopyFolderPathClick?.Invoke(sender,e);
        }

        private void Folder_Pinned_Click(object sender, RoutedEventArgs e)
        {
           FolderPinnedClick?.Invoke(sender,e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UploadButtonClick?.Invoke(sender,e);
        }
    }
}
