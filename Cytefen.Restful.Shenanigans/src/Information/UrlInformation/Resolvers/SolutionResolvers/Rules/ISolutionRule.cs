/*
 * One async rule that evaluates to true or false.
 */
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules;

internal interface ISolutionRule
{
    Task<bool> EvaluateAsync();
}
