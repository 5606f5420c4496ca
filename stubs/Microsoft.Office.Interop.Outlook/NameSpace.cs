// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the MAPI namespace with one store, its default folders and the signed-in user.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public interface _NameSpace
    {
        Recipient CurrentUser { get; }

        Store DefaultStore { get; }

        /// <summary>What Redemption is handed to open the same session (RDOSession.MAPIOBJECT).</summary>
        object MAPIOBJECT { get; }

        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);

        /// <summary>An item or folder of the store by its entry ID; unknown IDs throw, as in Outlook.</summary>
        dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null);
    }

    public interface NameSpace : _NameSpace
    {
    }

    public interface Store
    {
        MAPIFolder GetRootFolder();
    }

    public class StoreClass : Store
    {
        private readonly MAPIFolder _root;

        internal StoreClass(MAPIFolder root)
        {
            _root = root;
        }

        public MAPIFolder GetRootFolder() => _root;
    }

    /// <summary>
    /// The mailbox of <paramref name="accountAddress"/>: its root folder carries the address as its
    /// name (FolderPath "\\user@domain"), and the default folders are created on first use under it.
    /// </summary>
    public class NameSpaceClass : NameSpace
    {
        private static readonly Dictionary<OlDefaultFolders, string> DefaultFolderNames = new Dictionary<OlDefaultFolders, string>
        {
            [OlDefaultFolders.olFolderDeletedItems] = "Deleted Items",
            [OlDefaultFolders.olFolderOutbox] = "Outbox",
            [OlDefaultFolders.olFolderSentMail] = "Sent Items",
            [OlDefaultFolders.olFolderInbox] = "Inbox",
            [OlDefaultFolders.olFolderDrafts] = "Drafts",
        };

        private readonly FolderClass _root;
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> _defaultFolders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public NameSpaceClass(Application application, string accountAddress, string userName)
        {
            Application = application;
            _root = new FolderClass(this, accountAddress, null);
            DefaultStore = new StoreClass(_root);
            CurrentUser = new RecipientClass(new AddressEntryClass(userName, accountAddress, "SMTP"), OlMailRecipientType.olOriginator);
        }

        public Application Application { get; }

        public Recipient CurrentUser { get; }

        public Store DefaultStore { get; }

        /// <summary>
        /// Returns the namespace itself, where Outlook hands out its underlying MAPI session
        /// object.
        /// </summary>
        public object MAPIOBJECT => this;

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            if (!_defaultFolders.TryGetValue(FolderType, out var folder))
            {
                // The folder names are fixed English ones, where Outlook's follow the mailbox's
                // language; an OlDefaultFolders value missing from the table throws
                // KeyNotFoundException instead of giving a folder.
                folder = _root.Folders.Add(DefaultFolderNames[FolderType]);
                _defaultFolders[FolderType] = folder;
            }

            return folder;
        }

        public dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            // EntryIDStore is ignored, and the search covers only this one store.
            var found = Find(_root, EntryIDItem);
            if (found == null)
            {
                throw new System.Runtime.InteropServices.COMException($"The item with entry ID '{EntryIDItem}' could not be found.");
            }

            return found;
        }

        private static object Find(MAPIFolder folder, string entryId)
        {
            if (((FolderClass)folder).EntryID == entryId)
            {
                return folder;
            }

            foreach (object item in folder.Items)
            {
                if (item is MailItem mail && mail.EntryID == entryId)
                {
                    return mail;
                }
            }

            foreach (MAPIFolder subFolder in ((FolderClass)folder).Folders)
            {
                var found = Find(subFolder, entryId);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>Every mail item of the store, in all folders.</summary>
        internal IEnumerable<MailItem> AllMailItems()
        {
            var pending = new Stack<MAPIFolder>();
            pending.Push(_root);
            while (pending.Count > 0)
            {
                var folder = pending.Pop();
                foreach (object item in folder.Items)
                {
                    if (item is MailItem mail)
                    {
                        yield return mail;
                    }
                }

                foreach (MAPIFolder subFolder in ((FolderClass)folder).Folders)
                {
                    pending.Push(subFolder);
                }
            }
        }

        internal static string NewEntryId() => "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
    }
}
