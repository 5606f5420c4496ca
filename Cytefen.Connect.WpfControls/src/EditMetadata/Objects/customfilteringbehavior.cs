/*
 * Overrides Telerik autocomplete matching with a length check only: at least three characters of
 * search text return every item unfiltered, and shorter text returns an empty sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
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
