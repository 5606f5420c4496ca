/*
 * Starts a file, URL or executable through the shell so it opens with its registered handler, with
 * Windows showing an error dialog on failure. Blank arguments are left unset.
 */
using System.Diagnostics;

namespace Cytefen.Restful.Shenanigans.FileOpen.Tools
{
  internal class ProcessStarter
  {
    public static void StartProcess( string filePath, string arguments = null )
    {
      using ( var p = new Process() )
      {
        p.StartInfo = new ProcessStartInfo
                      {
                        FileName = filePath,
                        UseShellExecute = true,
                        ErrorDialog = true
                      };

        if ( !string.IsNullOrWhiteSpace( arguments ) )
        {
          p.StartInfo.Arguments = arguments;
        }

        p.Start();
      }
    }
  }
}
