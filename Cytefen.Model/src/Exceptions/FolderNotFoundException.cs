/*
 * Exception recording a folder URL that passes no message to the base Exception; only this
 * assembly can construct it.
 */
using System;

namespace Cytefen.Model.Exceptions
{
    public class FolderNotFoundException : Exception
    {
        public string FolderUrl { get; }

        internal FolderNotFoundException(string folderUrl)
        {
            FolderUrl = folderUrl;
        }
    }
}
