/*
 * Opens a file URL directly in the application the shell associates with its extension, throwing
 * NotSupportedException when none is registered.
 */
using Cytefen.Restful.Shenanigans.FileOpen.Desktop.ApplicationInformation;
using Cytefen.Restful.Shenanigans.FileOpen.Tools;
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.FileOpen.Desktop.OpenMethods
{
  public class OnlineOpenMethod
  {
    /// <summary>
    /// The URL is wrapped in quotes, with inner quotes turned into %22, so it reaches the
    /// application as one argument, followed by openFlags.
    /// </summary>
    public static void Open( [NotNull] string fileUrl, string openFlags = null )
    {
      // Get associated application
      string associatedApplicationPath = AssocQuery.GetAssociatedApplicationPath( fileUrl );

      if ( string.IsNullOrWhiteSpace( associatedApplicationPath ) )
      {
        throw new NotSupportedException( "Unable to open file " + fileUrl + ". Application not found" );
      }

      // Start Office
      ProcessStarter.StartProcess( associatedApplicationPath,
        "\"" + fileUrl?.Replace( "\"", "%22" ) + "\" " + openFlags );
    }
  }
}
