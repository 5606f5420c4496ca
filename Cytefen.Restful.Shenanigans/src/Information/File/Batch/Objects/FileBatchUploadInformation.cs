using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;

/// <summary>
/// A batch upload job: the files, and how folders, existing files, metadata and document links are
/// handled for all of them.
/// </summary>
[PublicAPI]
public class FileBatchUploadInformation
{
    public FileBatchUploadInformation([NotNull, ItemNotNull] IEnumerable<FileBatchUploadInformationFile> files, bool ensureFolders, bool overWrite,
        bool forceMetaData, bool setDocLinksOnlyWhenAllFilesSuccess, [NotNull] string docLinkFieldName = "DocLink")
    {
        Files = files.ToList();
        EnsureFolders = ensureFolders;
        OverWrite = overWrite;
        ForceMetaData = forceMetaData;
        SetDocLinksOnlyWhenAllFilesSuccess = setDocLinksOnlyWhenAllFilesSuccess;
        DocLinkFieldName = docLinkFieldName;
    }

    [NotNull, ItemNotNull]
    public IReadOnlyList<FileBatchUploadInformationFile> Files { get; }

    public bool EnsureFolders { get; }

    public bool OverWrite { get; }

    public bool ForceMetaData { get; }

    public bool SetDocLinksOnlyWhenAllFilesSuccess { get; }

    [NotNull]
    public string DocLinkFieldName { get; }
}
