/*
 * Replaces a Telerik control's text-search filtering: blank or whitespace-only text returns the
 * items not listed in escapedItems, and any other text returns the whole list, so typing never
 * narrows the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    public class EmptyTextFilteringBehavior : FilteringBehavior
    {
        public override IEnumerable<object> FindMatchingItems(
            string searchText,
            IList items,
            IEnumerable<object> escapedItems,
            string textSearchPath,
            TextSearchMode textSearchMode)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Contains scans escapedItems for each item, so the cost grows with the product of
                // the two counts.
                return items.OfType<object>().Where(x => !escapedItems.Contains(x));
            }
            else
            {
                // The cast works when the runtime list implements IEnumerable<T> of a reference
                // type, through covariance.
                return (IEnumerable<object>)items;
            }
        }
    }
}
