/*
 * Rule that is true when the property bag of the web containing a URL holds a non-blank
 * CaseRelativeWebUrl value.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class RuleWebPropertyBagHasCaseListReference: ISolutionRule
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly string _url;
        private readonly ILogger _cytefenLogger;

        public RuleWebPropertyBagHasCaseListReference(CytefenHttpClientProvider clientProvider, string url, ILogger cytefenLogger = default)
        {
            _clientProvider = clientProvider;
            _url = url;
            _cytefenLogger = cytefenLogger;
        }
        
        public async Task<bool> EvaluateAsync()
        {
            var cytefenWebPropertyProvider = new Web.CytefenWebPropertyProvider(_clientProvider, _cytefenLogger);
            // Unlike the site-level variant, this reads the web's own bag; a missing bag or key
            // makes the value null and the rule false.
            var cytefenWebProperties = await cytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(_url).ConfigureAwait(false);
            return !string.IsNullOrWhiteSpace(cytefenWebProperties.CaseRelativeWebUrl);
        }
    }
}
