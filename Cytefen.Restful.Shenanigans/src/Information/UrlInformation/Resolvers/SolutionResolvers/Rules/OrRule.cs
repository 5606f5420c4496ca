/*
 * Combines two solution rules into one that is true when at least one of them evaluates to true.
 */
using System;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class OrRule : ISolutionRule
    {
        private readonly ISolutionRule _rule1;
        private readonly ISolutionRule _rule2;

        public OrRule(ISolutionRule rule1, ISolutionRule rule2)
        {
            _rule1 = rule1;
            _rule2 = rule2;
        }
        public async Task<bool> EvaluateAsync()
        {
            // Both evaluations start before either is awaited, so they run concurrently, and the
            // second rule still runs and is awaited even when the first is already true.
            var eval1 = _rule1.EvaluateAsync().ConfigureAwait(false);
            var rule2Task = _rule2.EvaluateAsync().ConfigureAwait(false);
            var rule1TaskResult = await eval1;
            var rule2TaskResult = await rule2Task;
            return rule1TaskResult || rule2TaskResult;
        }
    }
}
