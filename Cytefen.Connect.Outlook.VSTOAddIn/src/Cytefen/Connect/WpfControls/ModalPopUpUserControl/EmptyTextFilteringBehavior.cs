/*
 * Overrides the Telerik filtering so that blank search text returns every item not in
 * escapedItems, while any other text returns the whole list unfiltered.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    public class EmptyTextFilteringBehavior : FilteringBehavior
    {
        public override IEnumerable<object> FindMatchingItems( string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode )
        {
            if ( string.IsNullOrWhiteSpace( searchText ) )
            {
                // Contains scans escapedItems once for each item.
                return items.OfType<object>().Where( x => !escapedItems.Contains( x ) );
            }

            return (IEnumerable<object>)items;
        }
    }
}
