using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.File;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Extensions
{
  /// <summary>
  /// Download helpers that return parsed XML.
  /// </summary>
  internal static class FileOperationProviderExtensions
  {
    /// <summary>
    /// Downloads a file if it exists and parses the XML within. If the file is not found, returns null. If the file contains invalid XML data, and exception will be thrown
    /// </summary>
    /// <param name="fileOperationProvider"></param>
    /// <param name="fileUrl">Url of the file to fetch</param>
    /// <param name="cytefenLogger">Optional logger to log any operations performed</param>
    /// <returns>An XML document for the file if exists, otherwize null</returns>
    [ItemCanBeNull]
    public static async Task<XElement> DownloadFileAsXmlIfExistAsync(this FileOperationProvider fileOperationProvider, string fileUrl, [CanBeNull] ILogger cytefenLogger = null)
    {
      var fileInformation = await fileOperationProvider.GetFileInformationAsync(fileUrl, cytefenLogger);
      // A missing file is logged and returns null instead of throwing. Invalid XML still throws
      // from Load.
      if (!fileInformation.Exists)
      {
        cytefenLogger?.Log($"File not found {fileUrl}", Severity.Error);
        return null;
      }

      // Loaded from the raw bytes so the encoding is detected from the BOM or XML declaration.
      var fileBytes  = await fileOperationProvider.DownloadFileAsync(fileInformation, cytefenLogger);

     // Parse XML - Will throw exception if xml format is off.
      using (var stream = new System.IO.MemoryStream(fileBytes))
      {
        return XElement.Load(stream);
      }
    }
  }
}
