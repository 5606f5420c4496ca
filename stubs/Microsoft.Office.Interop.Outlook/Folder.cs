// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// folders that keep their items and subfolders, and raise ItemAdd when an item arrives.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public interface MAPIFolder
    {
        /// <summary>"\\mailbox\Inbox\Sub", as in Outlook.</summary>
        string FolderPath { get; }

        Items Items { get; }
    }

    public class FolderClass : MAPIFolder
    {
        private readonly FolderClass _parent;

        internal FolderClass(NameSpaceClass session, string name, FolderClass parent)
        {
            Session = session;
            Name = name;
            _parent = parent;
            EntryID = NameSpaceClass.NewEntryId();
            Items = new ItemsClass();
            Folders = new FoldersClass(this);
        }

        internal NameSpaceClass Session { get; }

        public string EntryID { get; }

        public string Name { get; }

        public string FolderPath => (_parent == null ? "\\\\" : _parent.FolderPath + "\\") + Name;

        public Items Items { get; }

        public FoldersClass Folders { get; }
    }

    /// <summary>The subfolders of a folder.</summary>
    public class FoldersClass : IEnumerable
    {
        private readonly FolderClass _owner;
        private readonly List<MAPIFolder> _folders = new List<MAPIFolder>();

        internal FoldersClass(FolderClass owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Duplicate names are allowed here, where Outlook's Folders.Add throws for a name already
        /// used in that folder; there is no Type argument.
        /// </summary>
        public MAPIFolder Add(string Name)
        {
            var folder = new FolderClass(_owner.Session, Name, _owner);
            _folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => _folders.GetEnumerator();
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    public interface Items : IEnumerable, ItemsEvents_Event
    {
    }

    public class ItemsClass : Items
    {
        private readonly List<object> _items = new List<object>();

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public IEnumerator GetEnumerator() => _items.ToArray().GetEnumerator();

        internal void Add(object item)
        {
            _items.Add(item);
            ItemAdd?.Invoke(item);
        }

        internal void Remove(object item) => _items.Remove(item);
    }
}
