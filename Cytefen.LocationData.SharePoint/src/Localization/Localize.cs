using System.Globalization;
using System.Resources;

namespace Cytefen.LocationData.SharePoint.Localization
{
    /// <summary>
    /// Display texts of this library, read from Localize.resx for the given culture, or the current
    /// UI culture when none is given. A key without a text comes back as the key itself.
    /// </summary>
    internal static class Localize
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Cytefen.LocationData.SharePoint.Localization.Localize", typeof(Localize).Assembly);

        public static string GetValue(string key, CultureInfo culture = null)
        {
            if (string.IsNullOrEmpty(key))
                return key;

            return ResourceManager.GetString(key, culture ?? CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
