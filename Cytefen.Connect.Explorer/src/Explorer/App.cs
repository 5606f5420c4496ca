using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Shell;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// The Cytefen Connect Explorer program (started by the add-in's ribbon button): one instance
    /// per user, showing CytefenExplorerWindow. Like the add-in's CytefenConnectWpfApp it is an
    /// ICytefenConnectWpfApplication, the app the screen's folder queries switch back to the UI thread through.
    /// </summary>
    public class App : Application, ISingleInstanceApp, Cytefen.Connect.Lormenex.WpfApplications.ICytefenConnectWpfApplication
    {
        private const string UniqueName = "Cytefen.Connect.Explorer";

        public App()
        {
            // Built by Main on the UI thread before Run, when that thread has no SynchronizationContext yet
            // (a factory without one never switches threads): the context is the app's Dispatcher.
            JoinableTaskFactory = new JoinableTaskFactory(new JoinableTaskContext(Thread.CurrentThread, new DispatcherSynchronizationContext(Dispatcher)));
        }

        public JoinableTaskFactory JoinableTaskFactory { get; }

        [STAThread]
        public static void Main()
        {
            if (!SingleInstance<App>.InitializeAsFirstInstance(UniqueName))
            {
                return;
            }

            try
            {
                new App().Run(new CytefenExplorerWindow());
            }
            finally
            {
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// A second launch brings the running window to the front.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }

            MainWindow.Activate();
            return true;
        }
    }
}
