// Stand-in for Telerik UI for WPF (RadWindow), written from this project's callers: a WPF Window that takes
// Telerik's Header/Icon as any content, a bool SizeToContent, and a native owner
// handle (GetWindowOwnerHandle) for dialogs shown over Outlook, and Alert. As in Telerik for WPF, the start location
// is WPF's own System.Windows.WindowStartupLocation.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    public class RadWindow : Window
    {
        private object _header;
        private object _icon;
        private bool _hideMaximizeButton;
        private bool _hideMinimizeButton;

        /// <summary>The window's title: a string or any element; a TextBlock's text or a string also becomes Title.</summary>
        public object Header
        {
            get => _header;
            set
            {
                _header = value;
                Title = value is TextBlock textBlock ? textBlock.Text : value?.ToString() ?? string.Empty;
            }
        }

        /// <summary>The window icon: an ImageSource, or an Image whose Source becomes the icon.</summary>
        public new object Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                base.Icon = value as ImageSource ?? (value as Image)?.Source;
            }
        }

        /// <summary>True sizes the window to its content in both directions.</summary>
        public new bool SizeToContent
        {
            get => base.SizeToContent == System.Windows.SizeToContent.WidthAndHeight;
            set => base.SizeToContent = value ? System.Windows.SizeToContent.WidthAndHeight : System.Windows.SizeToContent.Manual;
        }

        public bool IsTopmost
        {
            get => Topmost;
            set => Topmost = value;
        }

        public bool HideMaximizeButton
        {
            get => _hideMaximizeButton;
            set
            {
                _hideMaximizeButton = value;
                ApplyResizeMode();
            }
        }

        public bool HideMinimizeButton
        {
            get => _hideMinimizeButton;
            set
            {
                _hideMinimizeButton = value;
                ApplyResizeMode();
            }
        }

        private void ApplyResizeMode()
        {
            // WPF shows neither button with NoResize and only minimize with CanMinimize.
            ResizeMode = _hideMaximizeButton
                ? (_hideMinimizeButton ? ResizeMode.NoResize : ResizeMode.CanMinimize)
                : ResizeMode.CanResize;
        }

        /// <summary>The native window that owns this one while no WPF Owner is set; zero for none.</summary>
        protected virtual IntPtr GetWindowOwnerHandle()
        {
            return IntPtr.Zero;
        }

        public new void Show()
        {
            ApplyOwnerHandle();
            base.Show();
        }

        public new bool? ShowDialog()
        {
            ApplyOwnerHandle();
            return base.ShowDialog();
        }

        /// <summary>Shows a modal message window with an OK button.</summary>
        public static void Alert(object content, DialogParameters parameters)
        {
            var window = new RadWindow { Header = parameters?.Header, SizeToContent = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            window.HideMaximizeButton = true;
            window.HideMinimizeButton = true;
            if (!string.IsNullOrEmpty(parameters?.IconUri))
            {
                window.Icon = new BitmapImage(new Uri(parameters.IconUri, UriKind.RelativeOrAbsolute));
            }
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 75, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) => window.Close();
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(content as UIElement ?? new TextBlock { Text = content?.ToString(), TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            panel.Children.Add(ok);
            window.Content = panel;
            window.ShowDialog();
        }

        private void ApplyOwnerHandle()
        {
            if (Owner != null)
            {
                return;
            }
            IntPtr handle = GetWindowOwnerHandle();
            if (handle != IntPtr.Zero)
            {
                new WindowInteropHelper(this).Owner = handle;
            }
        }
    }
}
