/*
 * An immutable snapshot of a transfer's progress: a percentage, the bytes moved so far and a
 * nullable total byte count.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Information.File.Objects
{
  public class FileProgressInformation {
    public FileProgressInformation(Int32 progressPercentage, Int64 bytesTransferred, Int64? totalBytes) {
      this.ProgressPercentage = progressPercentage;
      this.BytesTransferred = bytesTransferred;
      this.TotalBytes = totalBytes;
    }

    public Int64 BytesTransferred { get; }
    public Int64? TotalBytes { get; }
    public Int32 ProgressPercentage { get; }
  }
}
