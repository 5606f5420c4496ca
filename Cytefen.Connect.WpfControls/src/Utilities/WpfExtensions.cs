/*
 * Dispatcher helper that runs an action on the dispatcher's thread without queuing when already
 * there.
 */
using System;
using System.Windows.Threading;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.WpfControls.Utilities
{
    public static class WpfExtensions
    {
        public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
        {
            Guard.IsNotNull(dispatcher, nameof(dispatcher));
            Guard.IsNotNull(action, nameof(action));
            // On the dispatcher's own thread, a synchronous Invoke is not needed.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Blocks the caller until the action has run on the dispatcher thread.
                dispatcher.Invoke(action);
            }
        }
    }
}
