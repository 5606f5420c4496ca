namespace Cytefen.Restful.Shenanigans.Extensions
{
    using System.Globalization;
    using System.Security;

    /// <summary>
    /// String Extension Methods
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Tests if a string contains a token independently of the CurrentCulture
        /// </summary>
        /// <param name="str">the string to test against</param>
        /// <param name="containsWhat">the contains token</param>
        /// <returns><c>TRUE</c> if <paramref name="str"/> contains <paramref name="containsWhat"/></returns>
        public static bool ContainsIgnoreCase(this string str, string containsWhat)
        {
            // The comparison uses the current culture despite the summary, so results can differ
            // between cultures. A null str or containsWhat throws ArgumentNullException.
            return CultureInfo.CurrentCulture.CompareInfo.IndexOf(str, containsWhat, CompareOptions.IgnoreCase) >= 0;
        }

        /// <summary>
        /// Converts a insecure string to a secure one
        /// </summary>
        /// <param name="insecure">insecure string</param>
        /// <returns>secure string</returns>
        public static SecureString ToSecureString(this string insecure)
        {
            // The SecureString is returned writable and undisposed; the caller owns and must
            // dispose it. A null input throws when enumerated.
            var secure = new SecureString();
            foreach (var c in insecure)
            {
                secure.AppendChar(c);
            }

            return secure;
        }
    }
}
