/*
 * Holds an absolute site URL and an absolute web URL. The base constructor checks the site URL
 * before this constructor checks the web URL, so a bad site URL is reported first.
 */
using CommunityToolkit.Diagnostics;

using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;
using Cytefen.UrlUtilities.Exceptions;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
	public class ContextSiteAndWebUrlInformation : ContextSiteUrlInformation, IContextSiteAndWebUrlInformation
	{
		public ContextSiteAndWebUrlInformation([NotNull] string siteFullUrl, [NotNull] string webFullUrl) : base(siteFullUrl)
		{
			Guard.IsNotNull(webFullUrl);

			// Only URLs that UrlTools.IsAbsolute accepts are stored. The thrown exception names
			// the web parameter, not the site one.
			if (!UrlTools.IsAbsolute(webFullUrl))
			{
				throw new ArgumentUrlMustBeAbsoluteException(nameof(webFullUrl));
			}

			this.WebFullUrl = webFullUrl;
		}

		/// <inheritdoc />
		public string WebFullUrl { get; }
	}
}
