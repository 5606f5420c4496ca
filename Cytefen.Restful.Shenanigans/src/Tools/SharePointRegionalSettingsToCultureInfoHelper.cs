/*
 * Builds the CultureInfo for a SharePoint web's IRegionalSettings from the culture of its
 * LocaleId, then overrides that culture's number symbols with any the settings give. The result is
 * kept in a weak table keyed by the settings object, so later calls with the same instance get the
 * same culture back.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Tools
{
    /// <summary>
    /// The culture a SharePoint web formats numbers in: its locale, with the decimal separator,
    /// digit grouping symbol and signs of its regional settings. Kept per settings object.
    /// </summary>
    internal static class SharePointRegionalSettingsToCultureInfoHelper
    {
        private static readonly ConditionalWeakTable<IRegionalSettings, CultureInfo> Cultures =
            new ConditionalWeakTable<IRegionalSettings, CultureInfo>();

        [NotNull]
        public static CultureInfo GetOrParse([NotNull] IRegionalSettings regionalSettings)
        {
            if (regionalSettings == null) throw new ArgumentNullException(nameof(regionalSettings));
            // Keys are compared by reference, so two settings objects with equal values each get
            // their own culture.
            return Cultures.GetValue(regionalSettings, Parse);
        }

        private static CultureInfo Parse(IRegionalSettings regionalSettings)
        {
            // GetCultureInfo returns a shared, read-only culture; the clone is a writable copy, so
            // the overrides below leave the shared one untouched.
            var culture = (CultureInfo) CultureInfo.GetCultureInfo(regionalSettings.LocaleId).Clone();
            var numberFormat = culture.NumberFormat;

            // A null or empty decimal separator keeps the locale's own.
            if (!string.IsNullOrEmpty(regionalSettings.DecimalSeparator))
            {
                numberFormat.NumberDecimalSeparator = regionalSettings.DecimalSeparator;
                numberFormat.CurrencyDecimalSeparator = regionalSettings.DecimalSeparator;
            }

            // Unlike the decimal separator, an empty thousand separator is applied and turns
            // grouping off: 1234567 formatted as "N0" then gives "1234567".
            if (regionalSettings.ThousandSeparator != null)
            {
                numberFormat.NumberGroupSeparator = regionalSettings.ThousandSeparator;
                numberFormat.CurrencyGroupSeparator = regionalSettings.ThousandSeparator;
            }

            // The signs, like the decimal separator, are only replaced when non-empty.
            if (!string.IsNullOrEmpty(regionalSettings.NegativeSign)) numberFormat.NegativeSign = regionalSettings.NegativeSign;
            if (!string.IsNullOrEmpty(regionalSettings.PositiveSign)) numberFormat.PositiveSign = regionalSettings.PositiveSign;

            return culture;
        }
    }
}
