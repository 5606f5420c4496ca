/*
 * Task pane header whose label gets a suffix taken from the Env app setting. Its info and forward
 * button clicks are re-raised as public events with the original sender.
 */
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.WpfControls.TaskPaneHeader
{
    /// <summary>
    /// Interaction logic for TaskPaneHeader.xaml
    /// </summary>
    public partial class TaskPaneHeader : UserControl
    {
        /// <summary>
        /// Read once per process when the type is first used, so later changes to the config file
        /// are not picked up.
        /// </summary>
        private static readonly string Environment = ConfigurationManager.AppSettings["Env"];

        public TaskPaneHeader()
        {
            InitializeComponent();

            // When the setting is missing or empty, the label keeps the content from the XAML.
            if (!string.IsNullOrEmpty(Environment))
            {
                LblHeader.Content = $@"{CytefenResource.Title} - {Environment}";
            }
           
        }

        public event RoutedEventHandler InfoButtonClick;

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            InfoButtonClick?.Invoke(sender, e);
        }

        public event RoutedEventHandler ForwardButtonClick;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ForwardButtonClick?.Invoke(sender, e);
        }
    }
}
