/*
 * Retry actions after a batch upload: none 0, upload 1, overwrite 2.
 */
namespace Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;

public enum FileBatchUploadRetryOperationType
{
    None = 0,
    Upload = 1,
    OverWrite = 2
}
