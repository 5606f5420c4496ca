/*
 * Describes an item drawn from a list, identified by web URL, list URL and query, which only this
 * class can set.
 */
using System.Collections.Generic;

namespace Cytefen.Model.SharePoint
{
    public class ISPFromListItem : ISPItem
    {
        public ISPFromListItem()
        {
            Properties = new Dictionary<string, object>();
        }

        public string WebUrl { get; private set; }
        public string ListUrl { get; private set; }
        public string Query { get; private set; }

    }
}
