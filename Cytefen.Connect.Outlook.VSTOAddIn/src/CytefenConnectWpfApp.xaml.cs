/*
 * Creates the WPF application and builds a JoinableTaskFactory tied to the constructing thread and
 * its SynchronizationContext, exposed through ICytefenConnectWpfApplication.
 */
using System.Threading;
using System.Windows;
using JetBrains.Annotations;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for CytefenConnectWpfApp.xaml
    /// </summary>
    public partial class CytefenConnectWpfApp : Application, Cytefen.Connect.Lormenex.WpfApplications.ICytefenConnectWpfApplication
    {
        public CytefenConnectWpfApp()
        {
            InitializeComponent();

            // Must run on the UI thread, after InitializeComponent.
            JoinableTaskFactory = new JoinableTaskFactory( new JoinableTaskContext( Thread.CurrentThread, SynchronizationContext.Current ) );
        }

        public JoinableTaskFactory JoinableTaskFactory { get; }
    }
}
