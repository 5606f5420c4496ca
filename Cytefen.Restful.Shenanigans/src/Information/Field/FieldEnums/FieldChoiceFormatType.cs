/*
 * Two choice display formats, implicitly numbered Dropdown 0 and RadioButtons 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal enum FieldChoiceFormatType
{
    Dropdown,
    RadioButtons
}
