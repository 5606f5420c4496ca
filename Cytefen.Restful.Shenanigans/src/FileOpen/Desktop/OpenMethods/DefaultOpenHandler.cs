/*
 * Chooses how a file URL is opened on the desktop from its extension. Office formats and pdf go to
 * the registered application with the URL itself, while other files are downloaded to a temp file
 * first.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.FileOpen.Tools;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.FileOpen.Desktop.OpenMethods
{
  internal class DefaultOpenHandler
  {
    internal static readonly IReadOnlyList<string> OnlineOpenSupportedExtensions = new List<string> { "doc", "docm", "docx", "docb", "dot", "dotm", "dotx", "xlc", "xls", "xlsb", "xlsm", "xlsx", "xlw", "xlt", "xltm", "xltx", "pps", "ppsm", "ppsx", "ppt", "pptm", "pptx", "sldx", "sldm", "pdf" };
    internal static readonly IReadOnlyList<string> EmailExtensions = new List<string> { "msg", "eml" };

    public static async Task OpenFileByDefaultRulesAsync([NotNull] string fileUrl,
      CytefenHttpClientProvider clientProvider, ILogger logger = null)
    {
      // The extension is compared without its dot and ignoring case, so "Report.DOCX" yields
      // "DOCX" and matches "docx". A URL with no extension throws ArgumentException here.
      string extension = FileNameTools.GetFileExtension( fileUrl, trimDotPrefix: true );
      bool isOfficeDocument = OnlineOpenSupportedExtensions.Contains( extension, StringComparer.OrdinalIgnoreCase );
      bool isEmailDocument = EmailExtensions.Contains( extension, StringComparer.OrdinalIgnoreCase );

      if ( isOfficeDocument )
      {
        OnlineOpenMethod.Open( fileUrl );
      }
      else if ( isEmailDocument )
      {
        // Mail files are also downloaded, with the /f flag passed as the process argument.
        await OfflineOpenMethod.OpenAsync( fileUrl, clientProvider, "/f", logger );
      }
      else
      {
        await OfflineOpenMethod.OpenAsync( fileUrl, clientProvider, logger: logger );
      }
    }
  }
}
