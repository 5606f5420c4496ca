/*
 * Holds the outcome of a file upload, either a FileInformation on success or an exception on
 * failure. Parse builds one from a REST XML response and treats an error element in the metadata
 * namespace as failure.
 */
using System;
using System.Xml.Linq;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.File.Objects
{
  [PublicAPI]
  public class UploadFileResult : IFileResult
  {
    [CanBeNull]
    public static UploadFileResult Parse([NotNull] XElement responseElement)
    {
      // A null element yields null rather than a failed result, so callers need a null check.
      if (responseElement == null) return null;

      if (responseElement.Name == Item.ItemInformation.RestXmlFactory.XmlNames.MetadataNameSpace + "error") {
        // The whole error element is serialized into the exception message, so ErrorMessage
        // carries the raw XML.
        var ex = new Exception(responseElement.ToString(SaveOptions.OmitDuplicateNamespaces));
        return new UploadFileResult(ex);
      }

      return new UploadFileResult(FileInformation.RestXmlFactory.Create(responseElement));
    }

    public UploadFileResult(FileInformation fileInformation)
    {
      this.FileInformation = fileInformation;
      this.Success = true;
    }

    public UploadFileResult(Exception exception)
    {
      this.Success = false;
      this.Exception = exception;
      this.ErrorMessage = exception?.Message;
    }

    public Boolean Success { get; }
    public FileInformation FileInformation { get; }
    public String ErrorMessage { get; }
    public Exception Exception { get; }
  }
}
