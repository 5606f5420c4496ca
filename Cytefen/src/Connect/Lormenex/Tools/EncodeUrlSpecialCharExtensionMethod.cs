/*
 * Percent-encodes a fixed set of punctuation characters in a string and leaves everything else
 * unchanged, including spaces and slashes. Each listed character is replaced in turn by
 * HttpUtility.UrlEncode of itself. Characters that UrlEncode treats as safe, such as ".", "(", ")"
 * and "!", therefore come through as they were.
 */
using System.Web;
using CommunityToolkit.Diagnostics;

namespace Cytefen.Connect.Lormenex.Tools
{
    public static class EncodeUrlSpecialCharExtensionMethod
    {
        /// <summary>
        /// "%" must stay first. If it were encoded later, the escapes produced for earlier
        /// characters, such as "%40" for "@", would turn into "%2540".
        /// </summary>
        private static readonly string[] _someSpecialCharsToBeEncoded = new[]
                                                                           {
                                                                               "%",
                                                                               "+",
                                                                               "`",
                                                                               "@",
                                                                               "#",
                                                                               "$",
                                                                               "^",
                                                                               "{",
                                                                               "[",
                                                                               "}",
                                                                               "]",
                                                                               ";",
                                                                               "'",
                                                                               ",",
                                                                               ".",
                                                                               "(",
                                                                               ")",
                                                                               "!",
                                                                               "."
                                                                           };

        public static string EncodeUrlForSpecialChars(this string url)
        {
            // Null, empty or whitespace-only input throws instead of returning.
            Guard.IsNotNullOrWhiteSpace(url, nameof(url));

            foreach (var charToBeEncoded in _someSpecialCharsToBeEncoded)
            {
                // Example: "a@b%c" becomes "a@b%25c" on the "%" pass and "a%40b%25c" on the "@"
                // pass. "+" becomes "%2b", since UrlEncode writes lowercase hex.
                url = url.Replace(charToBeEncoded, HttpUtility.UrlEncode(charToBeEncoded));
            }
            return url;
        }
    }
}
