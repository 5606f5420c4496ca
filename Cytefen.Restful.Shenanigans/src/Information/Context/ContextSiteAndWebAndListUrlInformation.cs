/*
 * Describes the site, web and list URLs for a SharePoint list, adding ListFullUrl to the site and
 * web URLs kept by the base class. The Create overloads derive the list URL from the list's root
 * folder. The list overload only takes RootFolder and defers to the folder overload.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Context;

/// <summary>
/// Describes the Site (site collection), web and library url that should be used when doing shenanigans
/// </summary>
public class ContextSiteAndWebAndListUrlInformation : ContextSiteAndWebUrlInformation, IContextSiteAndWebAndListUrlInformation, IContextSiteAndWebUrlInformation, IContextSiteUrlInformation, IContextWebUrlInformation, IContextListUrlInformation
{
    [NotNull]
    public static ContextSiteAndWebAndListUrlInformation Create([NotNull] IContextSiteAndWebUrlInformation siteAndWebUrls, [NotNull] ISharePointList sharePointList)
    {
        Guard.IsNotNull(sharePointList, "sharePointList");
        return Create(siteAndWebUrls, sharePointList.RootFolder);
    }

    [NotNull]
    public static ContextSiteAndWebAndListUrlInformation Create([NotNull] IContextSiteAndWebUrlInformation siteAndWebUrls, [NotNull] IFolder sharePointListRootFolder)
    {
        Guard.IsNotNull(siteAndWebUrls, "siteAndWebUrls");
        Guard.IsNotNull(sharePointListRootFolder, "sharePointListRootFolder");
        var siteFullUrl = siteAndWebUrls.SiteFullUrl;
        return new ContextSiteAndWebAndListUrlInformation(siteFullUrl, siteAndWebUrls.WebFullUrl, UrlTools.CombineUrls(UrlTools.GetFullHost(siteFullUrl), sharePointListRootFolder.ServerRelativeUrl));
    }

    /// <summary>
    /// Site and web URLs go to the base constructor; listFullUrl is stored as given.
    /// </summary>
    public ContextSiteAndWebAndListUrlInformation([NotNull] string siteFullUrl, [NotNull] string webFullUrl, string listFullUrl)
        : base(siteFullUrl, webFullUrl)
    {
        ListFullUrl = listFullUrl;
    }

    public string ListFullUrl { get; }
}
