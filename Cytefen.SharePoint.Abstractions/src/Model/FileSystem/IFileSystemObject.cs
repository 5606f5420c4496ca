/*
 * Declares the members shared by SharePoint files and folders: identity, name, server-relative
 * URL, creation and modification times, and whether the object exists.
 */
using System;

namespace Cytefen.SharePoint.Abstractions.Model.FileSystem
{
    /// <summary>
    /// A SharePoint file system object
    /// </summary>
    public interface IFileSystemObject
    {
        Guid UniqueId { get; }
        string Name { get; }

        string ServerRelativeUrl { get; }

        DateTime TimeCreated { get; }
        DateTime TimeLastModified { get; }

        bool Exists { get; }
    }
}
