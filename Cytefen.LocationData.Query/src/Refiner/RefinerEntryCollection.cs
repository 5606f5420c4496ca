/*
 * Groups refiner values into one list per refiner entry name. AddRefiner makes a list for a new
 * name and skips values already present. RemoveRefiner drops a value and then drops the name once
 * its list is empty, so these methods never leave an empty list behind.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Abstraction.Search;

namespace Cytefen.LocationData.Query.Refiner
{
    public class RefinerEntryCollection
    {
        /// <summary>
        /// Names are the keys, so distinct entry objects with the same name share one list.
        /// </summary>
        Dictionary<string, List<IRefinerValue>> _items = 
            new Dictionary<string, List<IRefinerValue>>();

        /// <summary>
        /// The lists reached through this view are the same lists the methods below edit.
        /// </summary>
        public IReadOnlyDictionary<string, List<IRefinerValue>> Items => _items;

        public void Clear()
        {
            _items.Clear();
        }

        public void RemoveEntry(IRefinerEntry refinerEntry)
        {
            if (_items.ContainsKey(refinerEntry.Name))
            {
                _items.Remove(refinerEntry.Name);
            }
        }

        public void AddRefiner(IRefinerValue refinerValue)
        {
            // Check for entry 
            List<IRefinerValue> entryValues;

            if (_items.ContainsKey(refinerValue.RefinerEntry.Name))
            {
                entryValues = _items[refinerValue.RefinerEntry.Name];
            }
            else
            {
                entryValues = new List<IRefinerValue>();
                _items.Add(refinerValue.RefinerEntry.Name, entryValues);
            }

            // Check for value: only if not another value exists for the current entry
            if (entryValues.IndexOf(refinerValue) < 0)
            {
                entryValues.Add(refinerValue);
            }
        }

        public void RemoveRefiner(IRefinerValue refinerValue)
        {
            // A value whose entry name is absent is ignored.
            if (_items.ContainsKey(refinerValue.RefinerEntry.Name))
            {
                var entryValues = _items[refinerValue.RefinerEntry.Name];

                // Check if the value exists
                if (entryValues.IndexOf(refinerValue) >= 0)
                {
                    // If so - remove it!
                    entryValues.Remove(refinerValue);
                }

                // Check if any values left
                if (entryValues.Count == 0)
                {
                    // If not remove the entry
                    _items.Remove(refinerValue.RefinerEntry.Name);
                }
            }
        }

        /// <summary>
        /// ToList copies each list, so edits in the clone leave this collection intact, while the
        /// value objects themselves are shared.
        /// </summary>
        public RefinerEntryCollection Clone()
        {
            return new RefinerEntryCollection
            {
                _items = _items.ToDictionary(
                    e => e.Key, 
                    v => v.Value.ToList()
                )
            };
        }
    }
}
