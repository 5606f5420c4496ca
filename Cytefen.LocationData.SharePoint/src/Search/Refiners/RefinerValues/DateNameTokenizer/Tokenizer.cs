/*
 * Splits text on single spaces and sorts each piece into a date or a text token. A piece counts as
 * a date only if it has a "T" after its first character, ends with "Z" and parses as a DateTime.
 * Its value then becomes the current culture's short date string. Every other piece is kept
 * verbatim as text.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer
{
    internal class Tokenizer
    {
        public static List<BaseToken> Tokenize(string text)
        {
            List<BaseToken> tokens = new List<BaseToken>();
            // Consecutive spaces produce empty text tokens.
            foreach (var split in text.Split(' '))
            {
                DateTime date;

                // DateTime.TryParse converts a "Z" (UTC) value to local time, so the short date
                // can differ by a day from the UTC date.
                if (split.IndexOf("T", StringComparison.Ordinal) > 0 && split.EndsWith("Z") && DateTime.TryParse(split, out date))
                {
                    tokens.Add(new DateValueToken { Value = date.ToShortDateString() });
                }
                else
                {
                    tokens.Add(new TextValueToken { Value = split });
                }
            }
            return tokens;
        }
    }
}
