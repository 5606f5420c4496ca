/*
 * Each value equals its count of decimal places, so TwoDecimals is 2, and Automatic is -1; the
 * declaration order is not numeric order.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal enum FieldNumberFormatTypes
{
    Automatic = -1,
    FiveDecimals = 5,
    FourDecimals = 4,
    NoDecimal = 0,
    OneDecimal = 1,
    ThreeDecimals = 3,
    TwoDecimals = 2
}
