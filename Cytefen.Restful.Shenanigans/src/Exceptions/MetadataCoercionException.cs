/*
 * Exception subclass whose one constructor requires a message; the inner exception defaults to
 * null.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions {
  public class MetadataCoercionException : Exception {
    public MetadataCoercionException(String message, Exception innerException = null) : base(message, innerException) { }
  }
}
