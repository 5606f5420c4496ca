/*
 * Turns a refiner value into display text. Tokenize splits the value on spaces and MergeSentences
 * joins adjacent text tokens. Each merged text run is then looked up in the localisation table,
 * while date tokens are copied as already formatted. The pieces are joined with single spaces. For
 * example, "last week" becomes one text token "last week", which is looked up with the key
 * "lastweek".
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Localization;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer
{
    internal class DateNameConverter
    {
        public static string Convert(string value)
        {
            var tokens = MergeSentences(Tokenizer.Tokenize(value));
			var result = string.Empty;
	        foreach (var token in tokens)
	        {
		        // The separator goes before every token except the first, so the result never ends
		        // in a space.
		        if (result.Length > 0)
		        {
					result += " ";
		        }

		        if (token is TextValueToken)
		        {
			        // Lowercasing and removing spaces make "Last Week" and "last week" resolve to
			        // the same key, "lastweek".
			        var text = Localize.GetValue(token.Value.ToLower().Replace(" ", ""));
			        // Only localized text at the start of the result gets an upper-case first
			        // letter. Text that follows a date keeps its localized casing.
			        if (string.IsNullOrWhiteSpace(result))
			        {
				        text = text.First().ToString().ToUpper() + string.Join("", text.Skip(1));
			        }

			        result += text;
			        continue;
		        }

				result += token.Value;
	        }
	        return result;
        }

        private static List<BaseToken> MergeSentences(List<BaseToken> tokens)
        {
            var mergedTokens = new List<BaseToken>();

            BaseToken lastToken = null;
            foreach (var token in tokens)
            {
                // A date token between two text runs breaks the merge, so the text on each side
                // stays separate.
                if (lastToken is TextValueToken && token is TextValueToken)
                {
                    // This changes the token already in the list, so the merged text stays at the
                    // position of the first word.
                    lastToken.Value += " " + token.Value;
                }
                else
                {
                    mergedTokens.Add(token);
                    lastToken = token;
                }
            }
            return mergedTokens;
        }
    }
}
