/*
 * Formats a positive customer id as "I" plus the id zero-padded to seven digits, so 42 becomes
 * "I0000042". Longer ids are not cut, and zero or negative ids give an empty string.
 */
using Cytefen.Connect.LoggerHelp;

namespace Cytefen.Connect.Common
{
    public static class HelperClass
    {
        private static LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        public static string GetFormattedClientId(int customerId)
        {
            _logger.LogInformation("[HelperClass][GetFormattedClientId] entered in method.");
            if (customerId > 0)
            {
                _logger.LogVerbose("[HelperClass][GetFormattedClientId] customerId >0");
                string result = "I" + customerId.ToString().PadLeft(7, '0');
                return result;
            }
            return string.Empty;
        }
    }
}
