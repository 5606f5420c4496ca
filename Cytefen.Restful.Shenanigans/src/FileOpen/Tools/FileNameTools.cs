/*
 * Gets a path's extension, optionally with leading dots trimmed, and throws ArgumentException when
 * there is none, so "a/report.pdf" gives ".pdf" or "pdf".
 */
using JetBrains.Annotations;
using System;
namespace Cytefen.Restful.Shenanigans.FileOpen.Tools
{
  internal class FileNameTools
  {
    internal static string GetFileExtension([NotNull] string path, bool trimDotPrefix = false)
    {
      var extension = System.IO.Path.GetExtension(path);
      if (string.IsNullOrWhiteSpace(extension))
      {
        throw new ArgumentException("Unable to determine extension for path " + path);
      }

      extension = trimDotPrefix ? extension.TrimStart('.') : extension;

      return extension;
    }
  }
}
