/*
 * Forward-only cursor over a non-empty list. Current starts at the first item, ReadNext advances
 * and returns the new item, and PeakNext looks ahead without moving. Past the end, both return
 * default and leave the position unchanged.
 */
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues
{
    internal class ItemReader<T>
    {
        public ItemReader(IReadOnlyList<T> items)
        {
            Guard.IsNotNull(items, nameof(items));
            Guard.IsNotEmpty(items, nameof(items));

            _items = items;
        }

        private readonly IReadOnlyList<T> _items;
        private int _index;

        public T Current => _items[_index];

        [CanBeNull]
        public T ReadNext()
        {
            if (HasMore())
            {
                return _items[++_index];
            }

            return default;
        }

        [CanBeNull]
        public T PeakNext()
        {
            if (HasMore())
            {
                return _items[_index + 1];
            }

            return default;
        }

        /// <summary>
        /// True while at least one item follows Current; with 3 items it turns false once the index
        /// reaches 2.
        /// </summary>
        public bool HasMore() => _index < _items.Count - 1;
    }
}
