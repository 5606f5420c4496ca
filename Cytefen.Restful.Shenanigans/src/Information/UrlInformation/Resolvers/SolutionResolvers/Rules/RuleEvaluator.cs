/*
 * Evaluates solution rules one after another and reports whether every one of them held, stopping
 * at the first rule that evaluates to false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules
{
    internal class RuleEvaluator
    {
        public static Task<bool> EvaluateRulesAsync(ISolutionRule rule)
        {
            if (rule == null) throw new ArgumentNullException(nameof(rule));
            // Wraps the single rule in a one-element array so it takes the same path as the list
            // overload.
            return EvaluateRulesAsync(new []{rule});
        }

        public static async Task<bool> EvaluateRulesAsync(IList<ISolutionRule> rules)
        {
            // An empty list throws rather than counting as a case where all rules held.
            if (rules.Count == 0) throw new ArgumentException("rules cannot be empty");

            foreach (var solutionRule in rules)
            {
                var evaluateAsync = await solutionRule.EvaluateAsync().ConfigureAwait(false);
                if (!evaluateAsync) return false;
            }

            return true;
        }
    }
}
