/*
 * Thrown when a URL has neither a file nor a folder to remove.
 */
using System;
namespace Cytefen.UrlUtilities.Exceptions
{
    public class NoFileOrLastFolderException : Exception
    {
        public NoFileOrLastFolderException()
        {
        }
    }
}
