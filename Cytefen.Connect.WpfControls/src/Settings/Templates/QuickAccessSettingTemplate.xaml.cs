using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.WpfControls.Settings.Templates
{
    /// <summary>
    /// The quick-access setting: one check box per option and a Save button. Its DataContext is the
    /// IQuickAccessSettingsObject; the Save button sees this template as its DataContext.
    /// </summary>
    public partial class QuickAccessSettingTemplate : UserControl
    {
        public QuickAccessSettingTemplate()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IQuickAccessSettingsObject)?.OnClick?.Invoke(sender, e);
        }
    }
}
