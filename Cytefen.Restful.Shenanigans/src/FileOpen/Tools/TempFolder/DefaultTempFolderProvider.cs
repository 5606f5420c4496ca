/*
 * Returns the Cytefen.TempFiles folder under the system temp path, creating it on each call so
 * callers can enumerate it. CreateDirectory does nothing when it already exists.
 */
using System.IO;

namespace Cytefen.Restful.Shenanigans.FileOpen.Tools.TempFolder
{
  /// <summary>
  /// Default implementation of ITempFolderProvider
  /// </summary>
  internal class DefaultTempFolderProvider : ITempFolderProvider
  {
    public static DefaultTempFolderProvider Instance { get; } = new DefaultTempFolderProvider();

    /// <inheritdoc />
    public string GetTempFolderPath()
    {
        string fullPath = Path.Combine(Path.GetTempPath(), "Cytefen.TempFiles");
        Directory.CreateDirectory(fullPath);
        return fullPath;
    }
  }
}
