using System;
using System.IO;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.FileOpen.Tools.TempFolder;
using Cytefen.Restful.Shenanigans.Information.File;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.FileOpen.Tools.TempFile
{
  /// <summary>
  /// Downloads a library file into a new uniquely named subfolder of the temp folder, so that it
  /// can be opened locally.
  /// </summary>
  internal class TempFileDownload
  {
    /// <summary>
    /// Downloads a file pointed to by the url provided in the url argument to temp folder
    /// The temp folder is created using the defined ITempFolderProvider. All subfolders
    /// stored in the a temp folder at calling time will be deleted if the are older than 7 days old.
    ///
    /// Can be customized using ITempFolderProvider constructor argument
    /// </summary>
    /// <param name="url">
    /// Url pinting to the file that should be downloaded
    /// </param>
    /// <param name="clientProvider">
    /// Client provider to use to fetch the file
    /// </param>
    /// <param name="logger">
    /// An optional ILogger to log operations to
    /// </param>
    /// <param name="tempFolderProvider">
    /// An optional ITemFolderProvider implementation to use for customizing the 
    /// path where the file should be stored. The default ITempFolderProvider instance
    /// uses the os defined temp folder and creates a folder called Cytefen.TempFiles under
    /// there and stores the downloaded files here.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// Thrown if any of the required arguments are not provided.
    /// </exception>
    /// <exception cref="FileNotFoundException">
    /// Thrown if no file exists at the url pointed at by the url argument.
    /// </exception>
    /// <returns>
    /// The path of the downloaded file.
    /// </returns>
    [NotNull]
    public static async Task<string> DownloadToTempFolderAsync(string url, 
        CytefenHttpClientProvider clientProvider, ILogger logger = null, ITempFolderProvider tempFolderProvider = null)
    {
      // Argument check
      if (string.IsNullOrWhiteSpace(url))
      {
        // The client provider is not checked here, and a null provider fails further down.
        throw new ArgumentNullException(nameof(url));
      }

      // Handle provider
      tempFolderProvider = tempFolderProvider ?? DefaultTempFolderProvider.Instance;

      // Cleanup files
      CleanUpFileTempFolders(tempFolderProvider);

      // Create sub folder
      var fileFolder = $@"{tempFolderProvider.GetTempFolderPath()}\{Guid.NewGuid():N}";
      // Each download gets its own guid subfolder, so two files with the same name never overwrite
      // each other.
      Directory.CreateDirectory(fileFolder);

      // Get file information and fetch file bytes
      var fileOperationProvider = FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(clientProvider);
      var fileInformation = await fileOperationProvider.GetFileInformationAsync(url, logger);
      // A null information object is treated the same as a missing file.
      if (fileInformation?.Exists != true)
      {
        throw new FileNotFoundException($"File with url {url} not found");
      }

      var fileBytes = await fileOperationProvider.DownloadFileAsync(fileInformation);

      // Create temp file and store the file with a matching name
      var path = $"{fileFolder}\\{fileInformation.Name}";
      // The folder is created before the existence check, so a missing file leaves an empty
      // subfolder behind. That folder is removed by cleanup after 7 days.
      File.WriteAllBytes(path, fileBytes);

      return path;
    }

    /// <summary>
    /// Cleans up old files left in the temp folders. Handles failure to delete folders.
    /// </summary>
    /// <param name="tempFolderProvider">
    /// The ITempFolderProvider describing the the temp folder to clean
    /// </param>
    internal static void CleanUpFileTempFolders(ITempFolderProvider tempFolderProvider)
    {
      var folders = Directory.GetDirectories(tempFolderProvider.GetTempFolderPath());
      foreach (var folder in folders)
      {
        var directoryInfo = new DirectoryInfo(folder);
        // Only folders created more than 7 days ago are removed. Newer folders, which may hold
        // files that are still open, are kept.
        if (!(directoryInfo.CreationTime.AddDays(7) < DateTime.Now)) continue;
        try
        {
          // Delete failures are ignored, because a file that is still open can lock its folder.
          // That folder is tried again on the next download.
          Directory.Delete(folder, true);
        }
        catch
        {
          // No clients to log to here
        }
      }
    }
  }
}
