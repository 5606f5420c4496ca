// Stand-in for Redemption (namespace Redemption), written from this project's callers:
// folders of the Outlook stand-in's store, their messages (with Restrict) and subfolders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    public interface RDOFolder
    {
        RDOItems Items { get; }

        RDOFolders Folders { get; }
    }

    public interface RDOFolders : IEnumerable
    {
    }

    public interface RDOItems
    {
        int Count { get; }

        /// <summary>
        /// The messages that match a filter of conditions "[Property] op 'value'" (op one of
        /// = &lt;&gt; &lt; &gt; &lt;= &gt;=) joined by AND / OR, AND binding first.
        /// </summary>
        RDOItems Restrict(string Filter);

        /// <summary>Null when there are none.</summary>
        RDOMail GetFirst();

        /// <summary>Null after the last.</summary>
        RDOMail GetNext();
    }

    internal class RDOFolderClass : RDOFolder
    {
        private readonly FolderClass _folder;

        internal RDOFolderClass(FolderClass folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Only the folder's mail items come through here, and each read builds a new collection;
        /// Redemption's Items also lists other kinds of message, such as contacts.
        /// </summary>
        public RDOItems Items => new RDOItemsClass(_folder.Items.OfType<MailItemClass>().Select(m => (RDOMail)new RDOMailClass(m)).ToList());

        public RDOFolders Folders => new RDOFoldersClass(_folder.Folders.Cast<FolderClass>().Select(f => (RDOFolder)new RDOFolderClass(f)).ToList());
    }

    internal class RDOFoldersClass : RDOFolders
    {
        private readonly IList<RDOFolder> _folders;

        internal RDOFoldersClass(IList<RDOFolder> folders)
        {
            _folders = folders;
        }

        public IEnumerator GetEnumerator() => _folders.GetEnumerator();
    }

    internal class RDOItemsClass : RDOItems
    {
        private static readonly Regex Condition = new Regex(@"^\s*\[(?<property>[^\]]+)\]\s*(?<op><>|<=|>=|=|<|>)\s*'(?<value>[^']*)'\s*$");

        private readonly IList<RDOMail> _items;
        private int _position;

        internal RDOItemsClass(IList<RDOMail> items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public RDOItems Restrict(string Filter)
        {
            // This stub understands only IRDOMail property names in brackets, quoted values, and
            // AND or OR, with no parentheses or NOT, which Outlook-style filters allow. Anything
            // else throws a COMException.
            var alternatives = Regex.Split(Filter, @"\s+OR\s+", RegexOptions.IgnoreCase)
                                    .Select(a => Regex.Split(a, @"\s+AND\s+", RegexOptions.IgnoreCase).Select(Parse).ToList())
                                    .ToList();
            return new RDOItemsClass(_items.Where(m => alternatives.Any(all => all.All(condition => condition(m)))).ToList());
        }

        public RDOMail GetFirst()
        {
            _position = 0;
            return GetNext();
        }

        public RDOMail GetNext() => _position < _items.Count ? _items[_position++] : null;

        private static Func<RDOMail, bool> Parse(string text)
        {
            var match = Condition.Match(text);
            if (!match.Success)
            {
                throw new System.Runtime.InteropServices.COMException($"Cannot parse the condition \"{text}\".");
            }

            var property = typeof(IRDOMail).GetProperty(match.Groups["property"].Value)
                           ?? throw new System.Runtime.InteropServices.COMException($"Unknown property \"{match.Groups["property"].Value}\".");
            var op = match.Groups["op"].Value;
            var literal = match.Groups["value"].Value;

            return mail =>
            {
                var value = property.GetValue(mail);
                // Everything but dates compares as text, so '10' sorts before '9'.
                int comparison = value is DateTime date
                    ? date.CompareTo(DateTime.Parse(literal, CultureInfo.InvariantCulture))
                    : string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), literal, StringComparison.OrdinalIgnoreCase);
                switch (op)
                {
                    case "=": return comparison == 0;
                    case "<>": return comparison != 0;
                    case "<": return comparison < 0;
                    case ">": return comparison > 0;
                    case "<=": return comparison <= 0;
                    default: return comparison >= 0;
                }
            };
        }
    }
}
