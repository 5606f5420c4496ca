/*
 * Holds one absolute site URL. A null argument fails in Guard, and a URL that UrlTools.IsAbsolute
 * rejects throws ArgumentUrlMustBeAbsoluteException, so once constructed SiteFullUrl is never null
 * or relative.
 */
using CommunityToolkit.Diagnostics;

using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;
using Cytefen.UrlUtilities.Exceptions;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
	public class ContextSiteUrlInformation : IContextSiteUrlInformation
	{
		public ContextSiteUrlInformation([NotNull] string siteFullUrl)
		{
			Guard.IsNotNull(siteFullUrl);

			if (!UrlTools.IsAbsolute(siteFullUrl))
			{
				throw new ArgumentUrlMustBeAbsoluteException(nameof(siteFullUrl));
			}

			this.SiteFullUrl = siteFullUrl;
		}

		/// <inheritdoc />
		public string SiteFullUrl { get; }
	}
}
