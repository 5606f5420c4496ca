/*
 * Rule that is true when the property bag read at the site collection's full URL for a given URL
 * names both a site list web and a site list.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.Web;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class RuleSitePropertyBagHasSiteListReference : ISolutionRule
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly string _url;
        private readonly ILogger _cytefenLogger;

        public RuleSitePropertyBagHasSiteListReference(CytefenHttpClientProvider clientProvider, string url, ILogger cytefenLogger = default)
        {
            _clientProvider = clientProvider;
            _url = url;
            _cytefenLogger = cytefenLogger;
        }

        /// <summary>
        /// Declared virtual, so a derived rule can override the evaluation.
        /// </summary>
        public virtual async Task<bool> EvaluateAsync()
        {
            var cytefenWebPropertyProvider = new CytefenWebPropertyProvider(_clientProvider, _cytefenLogger);
            var cytefenWebProperties = await cytefenWebPropertyProvider.GetCytefenSitePropertiesAsync(_url).ConfigureAwait(false);
            // Both values must be non-blank, because the site list resolver combines them into a
            // path of the form {SiteListRelativeWebUrl}/lists/{SiteListName}; either one alone
            // makes the rule false.
            return
                !string.IsNullOrWhiteSpace(
                    cytefenWebProperties.SiteListRelativeWebUrl) &&
                !string.IsNullOrWhiteSpace(cytefenWebProperties.SiteListName);
        }
    }
}
