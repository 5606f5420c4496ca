/*
 * Rule that is true when the property bag of the web containing a URL names a module that maps to
 * the configured solution type; it also holds the module-to-type mapping that the site-level rule
 * reuses.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class RuleWebPropertyBagContainsSolutionType : ISolutionRule
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly string _url;
        private readonly CytefenSolutionType _solutionType;
        private readonly ILogger _cytefenLogger;

        public RuleWebPropertyBagContainsSolutionType(CytefenHttpClientProvider clientProvider, string url,
            CytefenSolutionType solutionType, ILogger cytefenLogger = default)
        {
            _clientProvider = clientProvider;
            _url = url;
            _solutionType = solutionType;
            _cytefenLogger = cytefenLogger;
        }

        public async Task<bool> EvaluateAsync()
        {
            var cytefenWebPropertyProvider = new CytefenWebPropertyProvider(_clientProvider, _cytefenLogger);
            // Reads the bag of the web that contains the URL, not the bag of its site collection.
            var cytefenWebProperties = await cytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(_url).ConfigureAwait(false);

            // A blank or absent module fails the rule before any mapping is attempted.
            if (string.IsNullOrWhiteSpace(cytefenWebProperties.CytefenModule)) return false;

            return GetSolutionType(cytefenWebProperties, default) == _solutionType;
        }

        /// <summary>
        /// Returns the module name's entry in CytefenSolutionNames.Names, or defaultValue when the
        /// name is blank or has no entry; a caller passing CytefenSolutionType.Other gets Other
        /// back for an unknown module.
        /// </summary>
        internal static CytefenSolutionType GetSolutionType(CytefenWebProperties cytefenWebProperties, CytefenSolutionType defaultValue)
        {
            if (!string.IsNullOrWhiteSpace(cytefenWebProperties.CytefenModule) &&
                CytefenSolutionNames.Names.ContainsKey(cytefenWebProperties.CytefenModule)) return CytefenSolutionNames.Names[cytefenWebProperties.CytefenModule];

            return defaultValue;
        }
    }
}
