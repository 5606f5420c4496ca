/*
 * Turns an HTML fragment of document links into DocLink records. Parse wraps the fragment in one
 * root element, lower-cases all of it and parses it as XML, so the input must be well-formed once
 * wrapped. It collects anchors that sit directly under the root, and only when there are none does
 * it look inside top-level divs. The text and data attributes of each anchor become one DocLink.
 * Missing attributes fall back to an empty string, zero, Guid.Empty or false, so every DocLink has
 * non-null values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.DocLinks
{
    public static class DocLinkHelper
    {
        /// <summary>
        /// Returns an empty list for null, empty or whitespace input; otherwise it returns one
        /// entry per anchor found, in document order.
        /// </summary>
        public static IReadOnlyList<DocLink> Parse (string value)
        {
            var links = new List<DocLink> ();

            if (string.IsNullOrWhiteSpace (value)) {
                return links;
            }

            // Lower-casing runs before parsing, so the lower-case names in HtmlNames match
            // whatever casing the input used, and titles and hrefs also come back lower-cased.
            XElement root = XElement.Parse (("<links>" + value + "</links>").ToLower ());
            var linksList = root.Elements (HtmlNames.A).ToList ();
            // The div fallback runs only when no anchor is a direct child, so a fragment that has
            // both yields just the direct anchors. Each div gives only its first direct child
            // anchor, so <div><a>x</a><a>y</a></div> produces one link.
            if (linksList.Count == 0) {
                var divs = root.Elements (HtmlNames.Div);
                foreach (var div in divs) {
                    var link = div.Element (HtmlNames.A);
                    if (link != null) {
                        linksList.Add (link);
                    }
                }
            }

            foreach (var linkElement in linksList) {
                // Value joins all descendant text, so any markup nested inside the anchor is
                // flattened into the title.
                var text = linkElement.Value;
                var href = linkElement.GetAttributeValueAsString (HtmlNames.HRef) ?? string.Empty;
                // A null from the attribute helper becomes 0 here, and false for the main-item
                // flag below, so a DocLink holds 0 both when the id is 0 and when it is absent.
                var itemId = linkElement.GetAttributeValueAsInt (HtmlNames.DataItemId) ?? default;
                var webId = linkElement.GetAttributeValueAsGuid (HtmlNames.DataWebId) ?? Guid.Empty;
                var listId = linkElement.GetAttributeValueAsGuid (HtmlNames.DataListId) ?? Guid.Empty;
                var webUrl = linkElement.GetAttributeValueAsString (HtmlNames.DataItemWebUrl) ?? string.Empty;
                var isMainItem = linkElement.GetAttributeValueAsBool (HtmlNames.DataIsMainItem) ?? default;
                links.Add (new DocLink (text, href, itemId, webId, listId, webUrl, isMainItem));
            }

            return links;
        }

        public class DocLink
        {
            public DocLink (
                string title,
                string href,
                int itemId,
                Guid webId,
                Guid listId,
                string webUrl,
                bool isMainItem)
            {
                Title = title;
                Href = href;
                ItemId = itemId;
                WebId = webId;
                ListId = listId;
                WebUrl = webUrl;
                IsMainItem = isMainItem;
            }

            public string Title { get; }

            public string Href { get; }

            public int ItemId { get; }

            public Guid WebId { get; }

            public Guid ListId { get; }

            public string WebUrl { get; }

            public bool IsMainItem { get; }
        }


        /// <summary>
        /// These names must stay lower-case, because Parse lower-cases the input before any lookup.
        /// </summary>
        internal class HtmlNames
        {
            public const string A = "a";
            public const string HRef = "href";
            public const string Links = "links";
            public const string Div = "div";
            public const string DataIsMainItem = "data-ismaindocument";
            public const string DataWebId = "data-webid";
            public const string DataListId = "data-listid";
            public const string DataItemId = "data-itemid";
            public const string DataItemWebUrl = "data-weburl";
        }
    }
}
