/*
 * Supplies the path of a temporary folder as a string.
 */
namespace Cytefen.Restful.Shenanigans.FileOpen.Tools.TempFolder;

internal interface ITempFolderProvider
{
    string GetTempFolderPath();
}
