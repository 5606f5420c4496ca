/*
 * Kinds of object to create; Invalid is -1, so it is not the zero default.
 */
namespace Cytefen.Restful.Shenanigans.Tools;

public enum CreationInformationType
{
    Invalid = -1,
    FileOrItem = 0,
    Folder = 1,
    Web = 2
}
