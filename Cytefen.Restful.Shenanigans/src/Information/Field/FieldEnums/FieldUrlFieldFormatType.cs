/*
 * URL field formats, implicitly numbered Hyperlink 0 and Image 1.
 */
namespace Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;

internal enum FieldUrlFieldFormatType
{
    Hyperlink,
    Image
}
