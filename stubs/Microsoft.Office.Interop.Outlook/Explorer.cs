// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the explorer window with its selection, conversation headers, and the inspector type.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ExplorerEvents_10_CloseEventHandler();

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_CloseEventHandler Close;

        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
    }

    public interface Explorer : ExplorerEvents_10_Event
    {
        NameSpace Session { get; }

        Selection Selection { get; }
    }

    /// <summary>An explorer showing one folder; the host selects items in it and closes it.</summary>
    public class ExplorerClass : Explorer
    {
        private readonly ApplicationClass _application;
        private readonly List<object> _selected = new List<object>();

        public ExplorerClass(ApplicationClass application, MAPIFolder currentFolder)
        {
            _application = application;
            CurrentFolder = currentFolder;
        }

        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close
        {
            add => _close += value;
            remove => _close -= value;
        }

        private event ExplorerEvents_10_CloseEventHandler _close;

        /// <summary>Raised when the user's selection in the explorer changes.</summary>
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public NameSpace Session => _application.Session;

        public MAPIFolder CurrentFolder { get; }

        /// <summary>A snapshot of the items selected at the time it is read, as in Outlook.</summary>
        public Selection Selection => new SelectionClass(_selected.ToList(), Session as NameSpaceClass);

        public void AddToSelection(object Item)
        {
            if (!_selected.Contains(Item))
            {
                _selected.Add(Item);
                SelectionChange?.Invoke();
            }
        }

        public void ClearSelection()
        {
            if (_selected.Count > 0)
            {
                _selected.Clear();
                SelectionChange?.Invoke();
            }
        }

        /// <summary>Closes the window: raises Close, after which the application has no active explorer.</summary>
        public void Close()
        {
            _close?.Invoke();
            _application.ExplorerClosed(this);
        }
    }

    public interface Selection : IEnumerable
    {
        int Count { get; }

        /// <summary>1-based, as all Outlook collections.</summary>
        dynamic this[object Index] { get; }

        Selection GetSelection(OlSelectionContents SelectionContents);
    }

    public class SelectionClass : Selection
    {
        private readonly IList<object> _items;
        private readonly NameSpaceClass _session;

        internal SelectionClass(IList<object> items, NameSpaceClass session)
        {
            _items = items;
            _session = session;
        }

        public int Count => _items.Count;

        public dynamic this[object Index] => _items[System.Convert.ToInt32(Index) - 1];

        /// <summary>
        /// As conversation headers: one header per conversation among the selected mails, in the
        /// order first selected.
        /// </summary>
        public Selection GetSelection(OlSelectionContents SelectionContents)
        {
            var headers = _items.OfType<MailItem>()
                                .GroupBy(m => m.ConversationID)
                                .Select(g => (object)new ConversationHeaderClass(g.Key, _session))
                                .ToList();
            return new SelectionClass(headers, _session);
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public interface ConversationHeader
    {
        SimpleItems GetItems();
    }

    public class ConversationHeaderClass : ConversationHeader
    {
        private readonly string _conversationId;
        private readonly NameSpaceClass _session;

        internal ConversationHeaderClass(string conversationId, NameSpaceClass session)
        {
            _conversationId = conversationId;
            _session = session;
        }

        /// <summary>Every item of the conversation in the store, whatever folder it is in.</summary>
        public SimpleItems GetItems() =>
            new SimpleItemsClass(_session.AllMailItems().Where(m => m.ConversationID == _conversationId).Cast<object>().ToList());
    }

    public interface SimpleItems : IEnumerable
    {
    }

    public class SimpleItemsClass : SimpleItems
    {
        private readonly IList<object> _items;

        internal SimpleItemsClass(IList<object> items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>Named by the add-in's form-region lookup only.</summary>
    public interface Inspector
    {
    }

    /// <summary>Named in a using alias of the add-in only.</summary>
    public interface View
    {
    }
}
