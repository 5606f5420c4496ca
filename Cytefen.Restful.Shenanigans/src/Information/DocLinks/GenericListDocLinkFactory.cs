/*
 * Renders one generic list item as an HTML link to its display form. It carries the same data
 * attributes as file links, and its link text is the item title, or the id when the title is
 * blank.
 */
using System;
using System.Net;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.DocLinks;

internal class GenericListDocLinkFactory
{
    /// <summary>
    /// Placeholder {1} is used twice, as the ID query value and as data-itemid, so the two always
    /// match. For example, list /sites/a/Lists/T and id 7 give href
    /// /sites/a/Lists/T/dispform.aspx?ID=7.
    /// </summary>
    [NotNull]
    private const string DocLinkTemplate = "<div><a href=\"{0}/dispform.aspx?ID={1}\" data-webid=\"{2}\" data-listid=\"{3}\" data-itemid=\"{1}\" data-weburl=\"{4}\" data-ismaindocument=\"{5}\">{6}</a></div>";

    public static string Create(DocLinkInformation information, bool isMainDocument = false)
    {
        var fileData = information.ItemInfo;
        var sharepointListData = information.ListInfo;
        var webData = information.WebInfo;
        var listUrl = sharepointListData.RootFolder.ServerRelativeUrl;
        var weburl = webData.ServerRelativeUrl;
        var webId = webData.Id;
        var libraryId = sharepointListData.Id;
        var id = fileData.Id;
        // A null, empty or whitespace title falls back to the id, so item 7 without a title shows
        // 7.
        var title = (string.IsNullOrWhiteSpace(fileData.Title) ? fileData.Id.ToString() : fileData.Title);
        var isMainDoc = isMainDocument.ToString().ToLower();
        return string.Format(DocLinkTemplate, WebUtility.HtmlEncode(listUrl), id, webId, libraryId, WebUtility.HtmlEncode(weburl), isMainDoc, WebUtility.HtmlEncode(title));
    }
}
