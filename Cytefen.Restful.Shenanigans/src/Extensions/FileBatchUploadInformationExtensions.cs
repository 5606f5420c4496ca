/*
 * Copies batch upload job definitions and their files so a job can run again on a new object, and
 * reports whether every file in a job succeeded.
 */
using Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Restful.Shenanigans.Extensions
{
  internal static class FileBatchUploadInformationExtensions
  {
    /// <summary>
    /// When overridenJobDefinitionFiles is given, those files are used as they are and not cloned.
    /// Otherwise each source file goes through the file overload below, and the job flags are
    /// carried over.
    /// </summary>
    public static FileBatchUploadInformation Clone(this FileBatchUploadInformation jobDefinition, IEnumerable<FileBatchUploadInformationFile> overridenJobDefinitionFiles = null)
    {
      return new FileBatchUploadInformation(
        overridenJobDefinitionFiles ?? jobDefinition.Files.Select(f => f.Clone()), jobDefinition.EnsureFolders, jobDefinition.OverWrite, jobDefinition.ForceMetaData, jobDefinition.SetDocLinksOnlyWhenAllFilesSuccess, "DocLink");
    }

    public static bool AllFilesSuccess(this FileBatchUploadInformation jobDefinition)
    {
      // Returns true for a job with no files, since All is true on an empty sequence.
      return jobDefinition.Files.All(f => f.Success);
    }

    public static FileBatchUploadInformationFile Clone(this FileBatchUploadInformationFile jobDefinitionFile)
    {
      // Metadata gets a new dictionary holding the same values, and the earlier results and
      // exception carry over onto the copy.
      return new FileBatchUploadInformationFile(
        jobDefinitionFile.Id, jobDefinitionFile.TargetFolder, jobDefinitionFile.TargetName, jobDefinitionFile.FileStreamGetter, jobDefinitionFile.FileBytes,
        jobDefinitionFile.Metadata?.ToDictionary(k => k.Key, v => v.Value), jobDefinitionFile.DocLinks, jobDefinitionFile.IsDocLinkMainFile, jobDefinitionFile.OverwriteVersion)
      {
        Exception = jobDefinitionFile.Exception,
        UploadFileToLibraryAndSetMetadataResult = jobDefinitionFile.UploadFileToLibraryAndSetMetadataResult,
        DocLinkResult = jobDefinitionFile.DocLinkResult,
        RetryOperation = jobDefinitionFile.RetryOperation
      };
    }
  }
}
