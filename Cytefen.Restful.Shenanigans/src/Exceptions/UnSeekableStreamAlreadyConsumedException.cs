/*
 * Exception subclass whose one constructor makes both arguments optional, so it can be thrown with
 * no arguments.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions {
  public class UnSeekableStreamAlreadyConsumedException : Exception {
    /// <summary>
    /// With a null message, the base Exception supplies its own default text.
    /// </summary>
    public UnSeekableStreamAlreadyConsumedException(String message = null, Exception innerException = null) : base(message, innerException) { }
  }
}
