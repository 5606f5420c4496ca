/*
 * Exposes the application's JoinableTaskFactory so callers can run and join async work on it.
 */
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Lormenex.WpfApplications
{
    public interface ICytefenConnectWpfApplication
    {
        JoinableTaskFactory JoinableTaskFactory { get; }
    }
}
