using System;
using System.Collections.Generic;
using System.IO;
using Cytefen.Restful.Shenanigans.Information.DocLinks;
using Cytefen.Restful.Shenanigans.Information.File.Objects;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;

/// <summary>
/// One file of a <see cref="FileBatchUploadInformation"/>: where it goes, its content (bytes or a
/// stream getter), its metadata and document links, and what happened to it.
/// </summary>
[PublicAPI]
public class FileBatchUploadInformationFile
{
    public FileBatchUploadInformationFile(Guid id, [NotNull] string targetFolder, [NotNull] string targetName, [CanBeNull] Func<Stream> fileStreamGetter,
        [CanBeNull] byte[] fileBytes, [CanBeNull] IReadOnlyDictionary<string, object> metadata, [CanBeNull] IReadOnlyList<string> docLinks,
        bool isDocLinkMainFile, bool overwriteVersion)
    {
        Id = id;
        TargetFolder = targetFolder;
        TargetName = targetName;
        FileStreamGetter = fileStreamGetter;
        FileBytes = fileBytes;
        Metadata = metadata;
        DocLinks = docLinks;
        IsDocLinkMainFile = isDocLinkMainFile;
        OverwriteVersion = overwriteVersion;
    }

    public Guid Id { get; }

    [NotNull]
    public string TargetFolder { get; }

    [NotNull]
    public string TargetName { get; }

    [CanBeNull]
    public Func<Stream> FileStreamGetter { get; }

    [CanBeNull]
    public byte[] FileBytes { get; }

    [CanBeNull]
    public IReadOnlyDictionary<string, object> Metadata { get; }

    /// <summary>
    /// Urls of the items this file is linked to.
    /// </summary>
    [CanBeNull]
    public IReadOnlyList<string> DocLinks { get; }

    public bool IsDocLinkMainFile { get; }

    public bool OverwriteVersion { get; }

    [CanBeNull]
    public Exception Exception { get; set; }

    [CanBeNull]
    public UploadFileToLibraryAndSetMetadataResult UploadFileToLibraryAndSetMetadataResult { get; set; }

    [CanBeNull]
    public DocLinkResult DocLinkResult { get; set; }

    public FileBatchUploadRetryOperationType RetryOperation { get; set; }

    /// <summary>
    /// Uploaded with its metadata, and its document links set when it has any.
    /// </summary>
    public bool Success => Exception == null
                           && UploadFileToLibraryAndSetMetadataResult?.Success == true
                           && (DocLinks == null || DocLinks.Count == 0 || DocLinkResult?.Success == true);
}
