/*
 * Defines a solution rule that reads the web property bag of one url and checks it for a site list
 * reference.
 */
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    /// <summary>
    /// Evaluates true when the web url contains
    /// Property bag: SiteListRelativeWebUrl and SiteListName.
    /// </summary>
    internal class RuleWebPropertyBagHasSiteListReference : ISolutionRule
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly string _url;
        private readonly ILogger? _cytefenLogger;

        public RuleWebPropertyBagHasSiteListReference(CytefenHttpClientProvider clientProvider, string url, ILogger? cytefenLogger = null)
        {
            _clientProvider = clientProvider;
            _url = url;
            _cytefenLogger = cytefenLogger;
        }
        /// <summary>
        /// Each evaluation creates a new property provider and fetches the properties again. Both
        /// values must be non-blank, so null, empty or whitespace in either one gives false. The
        /// method is virtual, so a subclass can replace the check.
        /// </summary>
        public virtual async Task<bool> EvaluateAsync()
        {
            CytefenWebPropertyProvider cytefenWebPropertyProvider = new(_clientProvider, _cytefenLogger);
            var webProperties = await cytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(_url).ConfigureAwait(false);
            return !string.IsNullOrWhiteSpace(webProperties.SiteListRelativeWebUrl) && !string.IsNullOrWhiteSpace(webProperties.SiteListName);
        }
    }
}
