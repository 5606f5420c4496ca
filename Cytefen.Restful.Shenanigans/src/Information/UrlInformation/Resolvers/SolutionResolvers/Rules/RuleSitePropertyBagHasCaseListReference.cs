/*
 * Rule that is true when the property bag read at the site collection's full URL for a given URL
 * holds a non-blank CaseRelativeWebUrl value.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class RuleSitePropertyBagHasCaseListReference: ISolutionRule
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly string _url;
        private readonly ILogger _cytefenLogger;

        public RuleSitePropertyBagHasCaseListReference(CytefenHttpClientProvider clientProvider, string url, ILogger cytefenLogger = default)
        {
            _clientProvider = clientProvider;
            _url = url;
            _cytefenLogger = cytefenLogger;
        }
        
        public async Task<bool> EvaluateAsync()
        {
            var cytefenWebPropertyProvider = new CytefenWebPropertyProvider(_clientProvider, _cytefenLogger);
            // The site-level bag is read, so a case list reference set only on the web itself does
            // not satisfy this rule; a missing bag or key yields null and the rule is false.
            var cytefenWebProperties = await cytefenWebPropertyProvider.GetCytefenSitePropertiesAsync(_url).ConfigureAwait(false);
            return !string.IsNullOrWhiteSpace(cytefenWebProperties.CaseRelativeWebUrl);
        }
    }
}
