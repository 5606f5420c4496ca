/*
 * Reaches the process-wide WPF Application as an ICytefenConnectWpfApplication, or its
 * JoinableTaskFactory and Dispatcher, or makes sure an Application of a given type exists. The Get
 * helpers go through GetConnectApp, which guards against null and wrong types before casting. The
 * Current variants read the static Application.Current, so they throw while no Application has
 * been created yet.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Cytefen.Connect.Lormenex.WpfApplications;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Threading;

#pragma warning disable VSTHRD200 // Use "Async" suffix for async methods
#pragma warning disable VSTHRD103 // Call async methods when in an async method

namespace Cytefen.Connect.WpfControls
{
    /// <summary>
    /// Helpers that reach the running WPF Application as an ICytefenConnectWpfApplication, and its
    /// JoinableTaskFactory and Dispatcher.
    /// </summary>
    public static class ConnectWpfAppTools
    {
        /// <summary>
        /// Upper bound on the number of 10 ms polls after creating the Application, so waiting for
        /// Application.Current lasts at most about 500 ms.
        /// </summary>
        private const int MaxNumberOfGetCurrentApplicationAttempts = 50;

        public static ICytefenConnectWpfApplication GetConnectApp(this Application application)
        {
            Guard.IsNotNull(application, nameof(application));
            // Fails with an argument exception, rather than an invalid cast, when the running
            // Application does not implement the interface.
            Guard.IsAssignableToType<ICytefenConnectWpfApplication>(application, nameof(application));
            return (ICytefenConnectWpfApplication)application;
        }
        
        public static ICytefenConnectWpfApplication GetCurrentConnectApp()
        {
            return GetConnectApp(Application.Current);
        }
        
        public static JoinableTaskFactory GetJoinableTaskFactory(this Application application)
        {
            var app = GetConnectApp(application);
            return app.JoinableTaskFactory;
        }
        
        public static JoinableTaskFactory GetCurrentJoinableTaskFactory()
        {
            var app = GetCurrentConnectApp();
            return app.JoinableTaskFactory;
        }

        public static Dispatcher GetCurrentDispatcher()
        {
            // The null-conditional turns a missing Application into a null dispatcher, which the
            // guard then reports.
            var dispatcher = Application.Current?.Dispatcher;
            Guard.IsNotNull(dispatcher, nameof(dispatcher));
            return dispatcher;
        }

        /// <summary>
        /// An existing Application of type T returns at once, one of another type throws, and with
        /// no Application one is created.
        /// </summary>
        public static async Task EnsureWpfApplicationOfTypeAsync<T>() where T: Application
        {
            var applcation = Application.Current;
            if( applcation != null)
            {
                if(applcation is T)
                {
                    return;
                }

                throw new ApplicationAlreadyCreatedOfWrongTypeException(applcation.GetType());
            }

            // The new instance is not kept, so the method reaches it only through
            // Application.Current.
            Activator.CreateInstance<T>();
            int numberOfAttempts = 0;
            // The post-increment allows exactly 50 delays (counts 0 to 49). If Current is still
            // null after that, the method returns without an error.
            while (Application.Current == null
                && numberOfAttempts++ < MaxNumberOfGetCurrentApplicationAttempts)
            {
                // Resumes on the captured context, so the caller continues on its original thread.
                await Task.Delay(10).ConfigureAwait(true);
            }
        }
    }
}
