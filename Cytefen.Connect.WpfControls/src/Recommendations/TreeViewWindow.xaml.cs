/*
 * A user control that presents an ITreeViewWindow with a back button and a sync button and
 * re-raises every user action as an event of its own. Its handlers do nothing beyond that: each
 * passes the inner sender and arguments on unchanged, leaving navigation, opening, copying,
 * pinning and uploading to the subscriber.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.WpfControls.ImageButton;

namespace Cytefen.Connect.WpfControls.Recommendations
{
    public partial class TreeViewWindow : UserControl
    {
        public static readonly DependencyProperty RecommendationTreeViewDetailsProperty =
            DependencyProperty.Register(
                "RecommendationTreeViewDetails",
                typeof(ITreeViewWindow),
                typeof(TreeViewWindow));

        public TreeViewWindow()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        public ITreeViewWindow RecommendationTreeViewDetails
        {
            get { return (ITreeViewWindow)GetValue(RecommendationTreeViewDetailsProperty); }
            set { SetValue(RecommendationTreeViewDetailsProperty, value); }
        }

        public event RoutedEventHandler BackButtonClick;
        public event RoutedEventHandler FolderOpenClick;
        public event RoutedEventHandler CopyFolderPathClick;
        public event RoutedEventHandler FolderOpenInBrowserClick;
        public event RoutedEventHandler FolderPinnedClick;
        public event RoutedEventHandler UploadButtonClick;
        /// <summary>
        /// Drop and MouseDown hide UIElement's events of the same names, so a subscriber must hold
        /// a TreeViewWindow reference to receive drops forwarded by TrvItem_Drop and presses
        /// forwarded by Folder_OnMouseDown.
        /// </summary>
        public event DragEventHandler Drop;
        public event MouseButtonEventHandler MouseDown;
        

        private void BtnBackFolderExpanded_Click(object sender, RoutedEventArgs e)
        {
          BackButtonClick?.Invoke(sender,e);
        }

    

        
        /// <summary>
        /// The sync button raises UploadButtonClick; this class declares no separate sync event.
        /// </summary>
        private void BtnTreeViewSync_Click(object sender, RoutedEventArgs e)
        {
            UploadButtonClick?.Invoke(sender,e);
        }

     

        
        private void Folder_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDown?.Invoke(sender,e);
        }
     

        /// <summary>
        /// Forwards the drop arguments unchanged, leaving it to the Drop subscriber to read the
        /// dropped data from e.Data.
        /// </summary>
        private void TrvItem_Drop(object sender, DragEventArgs e)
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
    }
}
