// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the application with its MAPI session and the explorer window the user works in.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public interface Application
    {
        NameSpace Session { get; }

        Explorer ActiveExplorer();

        NameSpace GetNamespace(string Type);
    }

    /// <summary>
    /// One Outlook instance signed in to one mailbox; it opens with one explorer showing the Inbox.
    /// </summary>
    public class ApplicationClass : Application
    {
        private Explorer _activeExplorer;

        public ApplicationClass(string accountAddress, string userName)
        {
            Session = new NameSpaceClass(this, accountAddress, userName);
            _activeExplorer = new ExplorerClass(this, Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
        }

        public NameSpace Session { get; }

        /// <summary>Null once the last explorer was closed, as in Outlook.</summary>
        public Explorer ActiveExplorer() => _activeExplorer;

        /// <summary>Outlook knows only the "MAPI" namespace.</summary>
        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"Unknown namespace type '{Type}'.", nameof(Type));
            }

            return Session;
        }

        internal void ExplorerClosed(Explorer explorer)
        {
            if (ReferenceEquals(_activeExplorer, explorer))
            {
                _activeExplorer = null;
            }
        }
    }
}
