/*
 * Plain Exception subclass with the standard three constructors; it adds no fields or behaviour of
 * its own.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions {
  public class ChunkedUploadException : Exception {
    public ChunkedUploadException() { }
    public ChunkedUploadException(String message) : base(message) { }
    /// <summary>
    /// Passes the cause to the base class, where it becomes InnerException.
    /// </summary>
    public ChunkedUploadException(String message, Exception innerException) : base(message, innerException) { }
  }
}
