/*
 * Exception recording the web URL, the list URL and the item id; only this assembly can construct
 * it, and it gives the base Exception no message.
 */
using System;

namespace Cytefen.Model.Exceptions
{
    public class ItemNotFoundException : Exception
    {
        public string WebUrl { get; }
        public string ListUrl { get; }
        public int ItemId { get; }

        internal ItemNotFoundException(string webUrl, string listUrl, int itemId)
        {
            WebUrl = webUrl;
            ListUrl = listUrl;
            ItemId = itemId;
        }
    }
}
