/*
 * Batch progress steps: uploading 0, overwriting 1, setting document link 2.
 */
namespace Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;

public enum FileBatchProgressMessageType
{
    UploadingFile = 0,
    OverWritingFile = 1,
    SettingDocumentLink = 2
}
