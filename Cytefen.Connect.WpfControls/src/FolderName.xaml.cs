/*
 * User control that shows folder details bound from its own dependency properties. It highlights
 * its drop border on mouse hover and during a drag over. The drag handlers save the border's
 * current background on enter and restore it on leave or drop, with _previousFill as the state
 * they share.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls
{
    /// <summary>
    /// Interaction logic for FolderName.xaml
    /// </summary>
    public partial class FolderName : UserControl
    {
        public static readonly DependencyProperty FolderNameDetailsProperty = DependencyProperty.Register(
            "FolderNameDetails", typeof(IFolderName), typeof(FolderName),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LocationNameProperty = DependencyProperty.Register(
            "LocationName", typeof(string),
            typeof(FolderName), new PropertyMetadata(null));

        /// <summary>
        /// Taken from a hidden dummy element in the XAML, so the dotted style is defined in markup
        /// and only reused here.
        /// </summary>
        private readonly Brush _dottedBorderBrush;
        /// <summary>
        /// Holds the background from the last drag enter; leave and drop restore it, so enter must
        /// run first.
        /// </summary>
        private Brush _previousFill;

        public FolderName()
        {
            InitializeComponent();
            // Binding Root to the control itself lets the XAML read FolderNameDetails and
            // LocationName directly.
            Root.DataContext = this;
            _dottedBorderBrush = DottedBorderBrushDummy.BorderBrush;
        }

        public IFolderName FolderNameDetails
        {
            get => (IFolderName) GetValue(FolderNameDetailsProperty);
            set => SetValue(FolderNameDetailsProperty, value);
        }

        public string LocationName
        {
            get => (string) GetValue(LocationNameProperty);
            set => SetValue(LocationNameProperty, value);
        }

        private void GridFolderName_MouseEnter(object sender, MouseEventArgs e)
        {
            // TryFindResource returns null when the resource is missing, and the as-cast also
            // yields null for a non-solid brush, so the background can become null.
            BorderGridDrop.Background =
                Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
        }

        private void GridFolderName_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mouse leave always sets transparent, not the colour that was there before the hover.
            BorderGridDrop.Background = new SolidColorBrush(Colors.Transparent);
        }

        private void BorderGridDrop_DragEnter(object sender, DragEventArgs e)
        {
            // The handlers assume the sender is a Border; any other sender makes the as-cast null
            // and the next line throw.
            var origin = sender as Border;
            // Saved before the highlight overwrites it.
            _previousFill = origin.Background;
            origin.Background = new SolidColorBrush(Color.FromRgb(230, 243, 255));
            origin.BorderBrush = _dottedBorderBrush;
            origin.BorderThickness = new Thickness(1);
        }

        private void BorderGridDrop_DragLeave(object sender, DragEventArgs e)
        {
            (sender as Border).Background = _previousFill;
            (sender as Border).BorderBrush = new SolidColorBrush(Colors.Transparent);
            (sender as Border).ToolTip = null;
        }


        /// <summary>
        /// A drop restores the border the same way a drag leave does, because no leave event
        /// follows a drop.
        /// </summary>
        private void BorderGridDrop_Drop(object sender, DragEventArgs e)
        {
            (sender as Border).Background = _previousFill;
            (sender as Border).BorderBrush = new SolidColorBrush(Colors.Transparent);
            (sender as Border).ToolTip = null;
        }
    }
}
