/*
 * Replaces Telerik text matching with a length gate: search text of three or more characters
 * returns the whole item list unfiltered, and shorter text returns no items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common
{
    public class CustomFilteringBehavior : FilteringBehavior
    {
        public override IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            if (searchText.Length >= 3)
            {
                return items as IEnumerable<object>;
            }
            return Enumerable.Empty<object>();
        }
    }
}
