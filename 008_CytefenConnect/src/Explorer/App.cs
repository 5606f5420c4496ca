using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Shell;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// The Cytefen Connect Explorer program (started by the add-in's ribbon button): one instance
    /// per user, showing CytefenExplorerWindow.
    /// </summary>
    public class App : Application, ISingleInstanceApp
    {
        private const string UniqueName = "Cytefen.Connect.Explorer";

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
