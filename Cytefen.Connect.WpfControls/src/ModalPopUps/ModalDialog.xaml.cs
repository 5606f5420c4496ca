/*
 * Shows a dialog model in a Telerik window with a fixed Fluent palette. When the window opens
 * centered on its owner, it stays hidden until its size settles, then re-centers and shows itself.
 * Loaded starts a 400 ms timer only for CenterOwner, and each render size change restarts the
 * timer and records the new size, so the tick runs only after the size has stayed the same for 400
 * ms. The tick turns that restart off, so placement happens once, then moves the window back by
 * half its recorded size and makes it visible.
 */
using Cytefen.Connect.LoggerHelp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.MaterialControls;

namespace Cytefen.Connect.WpfControls.ModalPopUps
{
    public partial class ModalDialog: RadWindow
    {
        /// <summary>
        /// Set from the constructor argument and read by SetButtonMargin; Root binds to the same
        /// object.
        /// </summary>
        public IDialogModel DialogModelProps { get; set; }
        /// <summary>
        /// The WPF Window that holds this dialog, found on Loaded; it stays null unless the startup
        /// location is CenterOwner.
        /// </summary>
        private Window _windowObject;
        DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// True only between a CenterOwner Loaded and the next tick; while it is true, size changes
        /// restart the timer and record the size.
        /// </summary>
        private bool _setManualValue = false;
        /// <summary>
        /// The last size seen while _setManualValue was true; if no such change came, it stays at
        /// zero width and height, so the re-centering shift is zero.
        /// </summary>
        private Size _changedValue;

        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        public ModalDialog(IDialogModel dialogModel)
        {
            try
            {
                DialogModelProps = dialogModel;
                ThemeEffectsHelper.IsAcrylicEnabled = false;
                InitializeComponent();
                Root.DataContext = DialogModelProps;
                LoadTheme();
                HideMaximizeButton = true;
                HideMinimizeButton = true;

                SetButtonMargin();
                SetDialogHeader(dialogModel.WindowHeader);

                
                Loaded += ModalDialog_Loaded;

                _timer.Interval = TimeSpan.FromMilliseconds(400);
                _timer.Tick += Timer_Tick;

                // Starts hidden; ModalDialog_Loaded shows it at once for other startup locations,
                // and otherwise Timer_Tick shows it after placing it.
                Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the steps after the failing one are
                // skipped, so the window can stay visible or miss its Loaded handler.
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();

            IDialogModel dataContext = this.Root.DataContext as IDialogModel;
            // CreateCaseModal gets a scroll height taken from the window top. Its Create button
            // is still off while the form loads; the window is placed and shown all the same.
            if (string.Equals(dataContext.UserControl.GetType().Name, "CreateCaseModal", StringComparison.OrdinalIgnoreCase))
            {
                // Twice the window top, times 0.9: a Top of 500 gives 900, which is above 600, so
                // MaxHeight becomes 495; a Top of 300 gives 540, so MaxHeight falls back to 400.
                var height = _windowObject.Top * 2 * 0.9;

                if (height > 600)
                {
                    modalRootScrollViewer.MaxHeight = height * 0.55;
                }
                else
                {
                    modalRootScrollViewer.MaxHeight = 400;
                }
                    
            }

            // Cleared here so that size changes after the first placement no longer restart the
            // timer or move the window.
            _setManualValue = false;
            Logger.LogVerbose("[Cytefen.Connect.WpfControls.ModalPopUps][ModalDialog][Timer_Tick] inside timer function");
            if (_windowObject != null)
            {
                Logger.LogVerbose("[Cytefen.Connect.WpfControls.ModalPopUps][ModalDialog][Timer_Tick] windowObject is not null current window width={Width} and height={Height}", _changedValue.Width, _changedValue.Height);
                // The window top and left are not in logical units and therefore needs to be scaled if the DPI is > 96.
                var height = _changedValue.Height;
                var width = _changedValue.Width;
                var left = _windowObject.Left;
                var top = _windowObject.Top;

                bool windowSetSuccess = false;
                if (_windowObject != null)
                {
                    PresentationSource source = PresentationSource.FromVisual(_windowObject);
                    if (source != null)
                    {
                        // Moves the top-left corner up and left by half the recorded size, then
                        // divides by the device scale: a top of 400, a height of 300 and an M22 of
                        // 1.5 give (400 - 150) / 1.5 ≈ 166.7.
                        _windowObject.Top = (top - height / 2) / source.CompositionTarget.TransformToDevice.M22;
                        _windowObject.Left = (left - width / 2) / source.CompositionTarget.TransformToDevice.M11;
                        windowSetSuccess = true;
                    }

                }
                if (!windowSetSuccess)
                {
                    _windowObject.Top = top - height / 2;
                    _windowObject.Left = left - width / 2;
                }

            }
            Visibility = Visibility.Visible;
        }

        private void ModalDialog_Loaded(object sender, RoutedEventArgs e)
        {
            var modalDialog = sender as RadWindow;
            // Only CenterOwner takes the hidden wait-and-center path; any other startup location
            // is shown at once, as it is.
            if (modalDialog.WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                _setManualValue = true;
                _windowObject = Window.GetWindow(modalDialog);
                _timer.Start();
            }
            else
            {
                Visibility = Visibility.Visible;
            }


        }

        /// <summary>
        /// Every size change cancels a pending tick, and the timer is restarted with the new size
        /// only while _setManualValue is true, so three quick resizes 100 ms apart give one tick,
        /// 400 ms after the last.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            _timer.Stop();
            if (_setManualValue)
            {
                _timer.Start();
                _changedValue = sizeInfo.NewSize;
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Must run after InitializeComponent, because PrimaryButton comes from the XAML, and after
        /// DialogModelProps has been set.
        /// </summary>
        private void SetButtonMargin()
        {
            if (DialogModelProps.SecondaryButton == null)
            {
                PrimaryButton.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        private void SetDialogHeader(string windowHeader)
        {
            // Loads the icon as a relative pack resource from the Cytefen.Connect.Resources
            // assembly; the -5 left margin on the header text below pulls the text toward this 20
            // x 20 icon, which is indented 12 pixels.
            Icon = new Image { Source = new BitmapImage(new Uri("/Cytefen.Connect.Resources;component/Images/CytefenConnect1x.png", UriKind.Relative)), Margin = new Thickness(12, 0, 0, 0), Height = 20, Width = 20 };
            Header = new TextBlock { Text = windowHeader, FontSize = 14, FontWeight = FontWeights.SemiBold, Margin = new Thickness(-5, 0, 0, 0) }; ;
        }

        /// <summary>
        /// RadWindow asks this method for its native owner; it returns whatever the host stored in
        /// OwnerHandle, which is IntPtr.Zero if nothing was set.
        /// </summary>
        protected override IntPtr GetWindowOwnerHandle()
        {
            return OwnerHandle;
        }

        public IntPtr OwnerHandle
        {
            get;

            set;
        }

        /// <summary>
        /// Writes to Telerik's shared static FluentPalette, so these colours apply to every
        /// Fluent-themed Telerik control in the process, and they are written again each time a
        /// dialog is built.
        /// </summary>
        private static void LoadTheme()
        {
            // LoadPreset sets the whole palette, so it must run before the single-entry
            // assignments that override it.
            Telerik.Windows.Controls.FluentPalette.LoadPreset(Telerik.Windows.Controls.FluentPalette.ColorVariation.Dark);
            Telerik.Windows.Controls.FluentPalette.Palette.AccentColor = (Color)ColorConverter.ConvertFromString("#FF0099BC");
            Telerik.Windows.Controls.FluentPalette.Palette.AccentFocusedColor = (Color)ColorConverter.ConvertFromString("#33000000");
            Telerik.Windows.Controls.FluentPalette.Palette.AccentMouseOverColor = (Color)ColorConverter.ConvertFromString("#FF00BFE8");
            Telerik.Windows.Controls.FluentPalette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#FF0087A4");
            Telerik.Windows.Controls.FluentPalette.Palette.AlternativeColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.FluentPalette.Palette.BasicColor = (Color)ColorConverter.ConvertFromString("#14000000");
            Telerik.Windows.Controls.FluentPalette.Palette.BasicSolidColor = (Color)ColorConverter.ConvertFromString("#FFCDCDCD");
            Telerik.Windows.Controls.FluentPalette.Palette.ComplementaryColor = (Color)ColorConverter.ConvertFromString("#FFCCCCCC");
            Telerik.Windows.Controls.FluentPalette.Palette.IconColor = (Color)ColorConverter.ConvertFromString("#CC000000");
            Telerik.Windows.Controls.FluentPalette.Palette.MainColor = (Color)ColorConverter.ConvertFromString("#19000000");
            Telerik.Windows.Controls.FluentPalette.Palette.MarkerColor = (Color)ColorConverter.ConvertFromString("#FF000000");
            Telerik.Windows.Controls.FluentPalette.Palette.MarkerInvertedColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.FluentPalette.Palette.MarkerMouseOverColor = (Color)ColorConverter.ConvertFromString("#FF000000");
            Telerik.Windows.Controls.FluentPalette.Palette.MouseOverColor = (Color)ColorConverter.ConvertFromString("#33000000");
            Telerik.Windows.Controls.FluentPalette.Palette.PressedColor = (Color)ColorConverter.ConvertFromString("#4C000000");
            Telerik.Windows.Controls.FluentPalette.Palette.PrimaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.FluentPalette.Palette.PrimaryColor = (Color)ColorConverter.ConvertFromString("#66FFFFFF");
            Telerik.Windows.Controls.FluentPalette.Palette.PrimaryMouseOverColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.FluentPalette.Palette.ReadOnlyBackgroundColor = (Color)ColorConverter.ConvertFromString("#00FFFFFF");
            Telerik.Windows.Controls.FluentPalette.Palette.ReadOnlyBorderColor = (Color)ColorConverter.ConvertFromString("#FFCDCDCD");
            Telerik.Windows.Controls.FluentPalette.Palette.ValidationColor = (Color)ColorConverter.ConvertFromString("#FFE81123");
            Telerik.Windows.Controls.FluentPalette.Palette.DisabledOpacity = 0.3D;
            Telerik.Windows.Controls.FluentPalette.Palette.InputOpacity = 0.6D;
            Telerik.Windows.Controls.FluentPalette.Palette.ReadOnlyOpacity = 0.5D;
        }

        /// <summary>
        /// Hooks the generator of the buttons' ItemsControl, whose containers may not exist yet at
        /// Loaded; the handler below does the work once they do.
        /// </summary>
        private void ButtonItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            ItemsControl itemsControl = sender as ItemsControl;
            if (itemsControl != null)
            {
                itemsControl.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                ItemContainerGenerator itemContainerGenerator = sender as ItemContainerGenerator;
                // Any other status, such as generation still in progress, leaves the handler
                // attached for a later call.
                if (itemContainerGenerator != null && itemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    var contentPresenter = itemContainerGenerator.ContainerFromIndex(0) as ContentPresenter;

                    if (contentPresenter != null)
                    {
                        // ApplyTemplate builds the presenter's visual children, so GetChild(…, 0)
                        // can find the Border; only the first button gets the 5-pixel gap on its
                        // right.
                        contentPresenter.ApplyTemplate();
                        var buttonBorder = VisualTreeHelper.GetChild(contentPresenter, 0) as Border;
                        if (buttonBorder != null)
                        {
                            buttonBorder.Margin = new Thickness(0, 0, 5, 0);
                        }
                    }
                    // Don't forget to unregister
                    itemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
        }
    }
}
