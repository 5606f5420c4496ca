/*
 * Merges an upload-to-library result with an optional metadata-setting result into one success
 * flag, error message and exception. The upload outcome takes precedence: if it failed, its error
 * is reported even when metadata also failed, and a null metadata result counts as success.
 */
using System;

using Cytefen.Restful.Shenanigans.Information.Item;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.File.Objects
{
  [PublicAPI]
  public class UploadFileToLibraryAndSetMetadataResult : IFailableResult
  {
    public UploadFileToLibraryAndSetMetadataResult(FileInformation fileInformation, ItemInformation itemInformation, ISetMetadataResult setMetadataResults) : this(new UploadFileToLibraryResult(fileInformation, itemInformation), setMetadataResults) { }

    public UploadFileToLibraryAndSetMetadataResult(UploadFileToLibraryResult uploadFileToLibraryResult, ISetMetadataResult setMetadataResults)
    {
      this.UploadFileToLibraryResult = uploadFileToLibraryResult;
      this.SetMetadataResults = setMetadataResults;

      // uploadFileToLibraryResult is read directly, so it must not be null here.
      if (!uploadFileToLibraryResult.Success) {
        this.Success = false;
        this.Exception = uploadFileToLibraryResult.Exception;
        this.ErrorMessage = uploadFileToLibraryResult.ErrorMessage;
        return;
      }

      if (setMetadataResults != null && !setMetadataResults.Success) {
        this.Success = false;
        this.Exception = setMetadataResults.Exception;
        this.ErrorMessage = setMetadataResults.ErrorMessage;
        return;
      }

      this.Success = true;
    }

    /// <summary>
    /// This constructor leaves both component results null.
    /// </summary>
    public UploadFileToLibraryAndSetMetadataResult(Exception exception)
    {
      this.Success = false;
      this.Exception = exception;
      this.ErrorMessage = exception?.Message;
    }

    public UploadFileToLibraryResult UploadFileToLibraryResult { get; }

    public ISetMetadataResult SetMetadataResults { get; }

    public Boolean Success { get; }
    public String ErrorMessage { get; }
    public Exception Exception { get; }
  }
}
