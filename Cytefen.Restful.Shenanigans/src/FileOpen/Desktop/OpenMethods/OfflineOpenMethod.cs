/*
 * Downloads the file at the URL into a new temp subfolder and starts the saved path through the
 * shell, passing openFlags as the command-line arguments when they are not blank.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.FileOpen.Tools;
using Cytefen.Restful.Shenanigans.FileOpen.Tools.TempFile;
using System;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.FileOpen.Desktop.OpenMethods
{
  public class OfflineOpenMethod
  {
    public static async Task OpenAsync(string fileUrl, CytefenHttpClientProvider clientProvider,
      string openFlags = null, ILogger logger = null)
    {
        ProcessStarter.StartProcess(
          await TempFileDownload.DownloadToTempFolderAsync(fileUrl, clientProvider, logger),
          openFlags);
    }
  }
}
