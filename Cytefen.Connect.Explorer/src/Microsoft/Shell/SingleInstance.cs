using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Keeps one instance of the application per user. The first instance owns a named mutex and
    /// listens on a named pipe; a later launch sends its command-line arguments there and exits.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex _singleInstanceMutex;

        public static IList<string> CommandLineArgs { get; private set; }

        /// <summary>
        /// Returns true for the first instance. A later instance hands its arguments to the first
        /// and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            CommandLineArgs = NativeMethods.CommandLineToArgvW(Environment.CommandLine);

            string applicationIdentifier = uniqueName + Environment.UserName;
            _singleInstanceMutex = new Mutex(true, applicationIdentifier, out bool firstInstance);
            if (firstInstance)
            {
                CreateRemoteService(applicationIdentifier);
            }
            else
            {
                SignalFirstInstance(applicationIdentifier, CommandLineArgs);
            }

            return firstInstance;
        }

        public static void Cleanup()
        {
            _singleInstanceMutex?.Close();
            _singleInstanceMutex = null;
        }

        private static void CreateRemoteService(string pipeName)
        {
            var listener = new Thread(() =>
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        using (var reader = new StreamReader(server))
                        {
                            IList<string> args = reader.ReadToEnd().Split('\n');
                            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                                ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                        }
                    }
                }
            });
            listener.IsBackground = true;
            listener.Start();
        }

        private static void SignalFirstInstance(string pipeName, IList<string> args)
        {
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(5000);
                using (var writer = new StreamWriter(client))
                {
                    writer.Write(string.Join("\n", args));
                }
            }
        }
    }
}
