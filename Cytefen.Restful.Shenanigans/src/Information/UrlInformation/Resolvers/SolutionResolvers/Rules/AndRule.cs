/*
 * Combines two solution rules into one that is true only when both rules evaluate to true.
 */
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class AndRule : ISolutionRule
    {
        private readonly ISolutionRule _rule1;
        private readonly ISolutionRule _rule2;

        public AndRule(ISolutionRule rule1, ISolutionRule rule2)
        {
            _rule1 = rule1;
            _rule2 = rule2;
        }
        public async Task<bool> EvaluateAsync()
        {
            // Both evaluations start here before either is awaited, so they run concurrently, and
            // the second rule is evaluated even when the first turns out false.
            var eval1 = _rule1.EvaluateAsync().ConfigureAwait(false);
            var rule2Task = _rule2.EvaluateAsync().ConfigureAwait(false);
            var rule1TaskResult = await eval1;
            var rule2TaskResult = await rule2Task;
            return rule1TaskResult && rule2TaskResult;
        }
    }
}
