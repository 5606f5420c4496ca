/*
 * Rule that is true when the property bag read at the site collection's full URL for a given URL
 * names a module that maps to the configured solution type.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class RuleSitePropertyBagContainsSolutionType : ISolutionRule
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly string _url;
        private readonly CytefenSolutionType _solutionType;
        private readonly ILogger _cytefenLogger;

        public RuleSitePropertyBagContainsSolutionType(CytefenHttpClientProvider clientProvider, string url,
            CytefenSolutionType solutionType, ILogger cytefenLogger = default)
        {
            _clientProvider = clientProvider;
            _url = url;
            _solutionType = solutionType;
            _cytefenLogger = cytefenLogger;
        }

        public async Task<bool> EvaluateAsync()
        {
            // A new provider is built on each evaluation, and GetCytefenSitePropertiesAsync reads
            // the bag at the site's full URL rather than the web's.
            var cytefenWebPropertyProvider = new CytefenWebPropertyProvider(_clientProvider, _cytefenLogger);
            var cytefenWebProperties = await cytefenWebPropertyProvider.GetCytefenSitePropertiesAsync(_url).ConfigureAwait(false);

            // A missing or blank module name fails the rule outright instead of reaching the
            // mapping.
            if (string.IsNullOrWhiteSpace(cytefenWebProperties.CytefenModule)) return false;

            // Reuses the web rule's name-to-type mapping; a module name with no entry in
            // CytefenSolutionNames.Names maps to the enum's default value, which is then compared
            // like any other type.
            return RuleWebPropertyBagContainsSolutionType.GetSolutionType(cytefenWebProperties, default) == _solutionType;
        }
    }
}
