/*
 * Lists the ProgIDs registered under the extension's OpenWithProgids key in HKEY_CLASSES_ROOT,
 * returning null when the extension key or that subkey is missing.
 */
using Microsoft.Win32;
using System.IO;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.FileOpen.Desktop.ApplicationInformation
{
  internal class OpenWithProgramIdQuery
  {
    private const string KeyOpenWithProgramIds = "OpenWithProgids";

    [CanBeNull]
    public static string[] GetAssociatedProgramIdList( [NotNull] string path )
    {
      var extension = Path.GetExtension( path );
      RegistryKey key = Registry.ClassesRoot.OpenSubKey( extension )?.OpenSubKey( KeyOpenWithProgramIds );
      return key?.GetValueNames();

    }
  }
}
