/*
 * Renders one SharePoint file as an HTML anchor wrapped in a div. The anchor carries web, list and
 * item ids, the web URL and a main-document flag as data attributes, with the file name as link
 * text.
 */
using System;
using System.Net;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.DocLinks;

internal class FileDocLinkFactory
{
    [NotNull]
    private const string DocLinkTemplate = "<div><a href=\"{0}\" data-webid=\"{1}\"  data-listid=\"{2}\" data-itemid=\"{3}\" data-weburl=\"{4}\" data-ismaindocument=\"{5}\">{6}</a></div>";

    public static string Create(DocLinkInformation information, bool isMainDocument = false)
    {
        var fileData = information.ItemInfo;
        var listInformation = information.ListInfo;
        var webInformation = information.WebInfo;
        var id = information.Id;
        var fileRef = fileData.FileRef;
        var weburl = webInformation.ServerRelativeUrl;
        var webId = webInformation.Id;
        var libraryId = listInformation.Id;
        var fileName = GetFileNameByUrl(fileRef);
        // bool.ToString gives True or False; lower-casing yields true or false for the attribute.
        var isMainDoc = isMainDocument.ToString().ToLower();
        // Text values are HTML-encoded before insertion, while the ids are formatted as is.
        return string.Format(DocLinkTemplate, WebUtility.HtmlEncode(fileRef), webId, libraryId, id, WebUtility.HtmlEncode(weburl), isMainDoc, WebUtility.HtmlEncode(fileName));
    }

    [NotNull]
    private static string GetFileNameByUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            // A null or empty FileRef throws here, which fails the whole link build.
            throw new Exception("Url empty. Unable to determine file name");
        }

        return new CytefenUrl(url).File;
    }
}
