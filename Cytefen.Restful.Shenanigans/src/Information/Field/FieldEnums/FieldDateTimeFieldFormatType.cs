/*
 * Date field formats, implicitly numbered DateOnly 0 and DateTime 1.
 */
namespace Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;

internal enum FieldDateTimeFieldFormatType
{
    DateOnly,
    DateTime
}
