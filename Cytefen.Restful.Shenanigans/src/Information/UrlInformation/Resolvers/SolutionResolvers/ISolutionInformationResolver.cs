/*
 * Resolves solution information for a URL asynchronously, and the result may be null. NextResolver
 * takes another resolver and returns a resolver, which lets resolvers be chained together.
 */
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers;

internal interface ISolutionInformationResolver
{
    [ItemCanBeNull]
    Task<CytefenSolution> GetSolutionInformationAsync(string url);

    ISolutionInformationResolver NextResolver(ISolutionInformationResolver next);
}
