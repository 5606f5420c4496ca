/*
 * Extends an upload result with the library item the file belongs to, so a library upload reports
 * both file and item information. Create converts a plain upload result; on failure it keeps only
 * the exception and drops itemInformation.
 */
using System;

using Cytefen.Restful.Shenanigans.Information.Item;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.File.Objects
{
  [PublicAPI]
  public class UploadFileToLibraryResult : UploadFileResult, IItemResult
  {
    [NotNull]
    public static UploadFileToLibraryResult Create([NotNull] Objects.UploadFileResult uploadFileResult, ItemInformation itemInformation)
    {
      if (uploadFileResult == null) {
        throw new ArgumentNullException(nameof(uploadFileResult));
      }

      return (uploadFileResult.Success) ? new UploadFileToLibraryResult(uploadFileResult.FileInformation, itemInformation) : new UploadFileToLibraryResult(uploadFileResult.Exception);
    }

    public UploadFileToLibraryResult(FileInformation fileInformation, ItemInformation itemInformation) : base(fileInformation)
    {
      this.ItemInformation = itemInformation;
    }

    /// <summary>
    /// A failure result carries no ItemInformation.
    /// </summary>
    public UploadFileToLibraryResult(Exception exception) : base(exception) { }

    public ItemInformation ItemInformation { get; }
  }
}
