/*
 * Asks the Windows shell, through the Shlwapi AssocQueryString call, which executable is
 * registered for a file's extension. The public helper takes the extension from the path and calls
 * the private wrapper. The wrapper queries twice: first for the needed buffer length, then to fill
 * a buffer of that size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.FileOpen.Desktop.ApplicationInformation
{
  internal class AssocQuery
  {
    [DllImport("Shlwapi.dll", SetLastError=false, CharSet=CharSet.Unicode)]
    public static extern uint AssocQueryString([In] AssocF flags, [In] AssocStr str, [In] string pszAssoc, 
      [In] string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

    /// <summary>
    /// Gets the execution path of the registered application associated with the filename
    /// </summary>
    /// <param name="path"></param>
    /// <returns>The execution path or null, if no application is registered for the file type (extension)</returns>
    [CanBeNull]
    public static string GetAssociatedApplicationPath( [NotNull] string path )
    {
      // Path.GetExtension keeps the leading dot, so "a/b/report.docx" gives ".docx", which is the
      // form the shell lookup receives.
      var extension = System.IO.Path.GetExtension( path );
      return AssocQueryString( AssocStr.Executable, extension );
    }

    [CanBeNull]
    private static string AssocQueryString( AssocStr association, [NotNull] string extension )
    {
      uint length = 0;

      // With no output buffer, the call writes the required length, including the terminating
      // null, into length and returns S_FALSE, which is 1. Any other result returns null.
      var ret = AssocQueryString( AssocF.None, association, extension, null, null, ref length );

      // Get fails, return default
      if (ret != 1)
      {
        return null;
      }

      // The buffer is sized from the first call so the second call, which must return S_OK (0),
      // can hold the whole string.
      var sb = new StringBuilder((int)length);

      // Fill string builder
      ret = AssocQueryString( AssocF.None, association, extension, null, sb, ref length );
      
      // Return if we succeeded
      return ret != 0 ? null : sb.ToString();

    }

    [Flags]
    public enum AssocF
    {
      None = 0,
      InitNoRemapClsid = 0x1,
      InitByExeName = 0x2,
      OpenByExeName = 0x2,
      InitDefaultToStar = 0x4,
      InitDefaultToFolder = 0x8,
      NoUserSettings = 0x10,
      NoTruncate = 0x20,
      Verify = 0x40,
      RemapRunDll = 0x80,
      NoFixUps = 0x100,
      IgnoreBaseClass = 0x200,
      InitIgnoreUnknown = 0x400,
      InitFixedProgId = 0x800,
      IsProtocol = 0x1000,
      InitForFile = 0x2000
    }
  
    public enum AssocStr
    {
      Command = 1,
      Executable,
      FriendlyDocName,
      FriendlyAppName,
      NoOpen,
      ShellNewValue,
      DdeCommand,
      DdeIfExec,
      DdeApplication,
      DdeTopic,
      InfoTip,
      QuickTip,
      TileInfo,
      ContentType,
      DefaultIcon,
      ShellExtension,
      DropTarget,
      DelegateExecute,
      SupportedUriProtocols,
      ProgId,
      AppId,
      AppPublisher,
      AppIconReference,
      Max
    }
  }
}
