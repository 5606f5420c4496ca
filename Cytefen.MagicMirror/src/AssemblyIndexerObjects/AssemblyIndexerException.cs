/*
 * Abstract root exception for indexer errors, so callers can catch every subclass with one
 * handler.
 */
using JetBrains.Annotations;
using System;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
	[PublicAPI]
	public abstract class AssemblyIndexerException : Exception
	{
		/// <summary>
		/// Both arguments default to null, so subclasses may pass either or neither.
		/// </summary>
		protected AssemblyIndexerException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{ }
	}
}
