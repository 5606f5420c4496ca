/*
 * A user control exposing one bindable image, FolderIconPath, which defaults to null. Unlike the
 * other controls here, its constructor does not make itself the DataContext of its content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.Recommendations
{
    public partial class FolderIcon : UserControl
    {
        public static readonly DependencyProperty FolderIconPathProperty =
            DependencyProperty.Register(
                "FolderIconPath",
                typeof(ImageSource),
                typeof(FolderIcon), new PropertyMetadata(default(ImageSource)));

        public ImageSource FolderIconPath
        {
            get { return (ImageSource)GetValue(FolderIconPathProperty); }
            set { SetValue(FolderIconPathProperty, value); }
        }

        public FolderIcon()
        {
            InitializeComponent();
        }
    }
}
