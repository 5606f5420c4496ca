/*
 * Exception holding the folder URL; its message is the fixed prefix, the URL and then the optional
 * message, so with no message the text ends in a period and a space.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Model.Exceptions
{
    [PublicAPI]
    public class CouldNotCreateFolderException : Exception
    {
        public string FolderUrl { get; }

        public CouldNotCreateFolderException(string folderUrl, string message = null, Exception innerException = null) : base("Could not create folder at Url: " + folderUrl + ". " + message, innerException)
        {
            FolderUrl = folderUrl;
        }
    }
}
