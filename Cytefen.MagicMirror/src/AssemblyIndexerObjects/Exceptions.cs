/*
 * Declares indexer exceptions that put their context into the message text: the names of
 * dependency files that could not be found, a rejected type identifier, or how many types matched
 * an identifier. Each of them derives from AssemblyIndexerException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
    public class FailedToLoadTypeBecauseMissingDependenciesException : AssemblyIndexerException
    {
        /// <summary>
        /// The message reads "Failed to load these dependencies: a.dll, b.dll - " followed by the
        /// caller's message. With a null message, nothing follows the dash.
        /// </summary>
        public FailedToLoadTypeBecauseMissingDependenciesException(
            IEnumerable<FileNotFoundException> assembliesNotFoundExceptions, 
            string message = null,
            Exception innerException = null)
            : base(CreateReadableMissingDependenciesMessage(assembliesNotFoundExceptions) + " - " + message, innerException)
        {
            // A null sequence becomes an empty list and null entries are dropped, so
            // LoadExceptions is never null and contains no nulls.
            LoadExceptions = (assembliesNotFoundExceptions ?? Enumerable.Empty<FileNotFoundException>()).Where(e => e != null).ToList();
        }

        private static string CreateReadableMissingDependenciesMessage(IEnumerable<FileNotFoundException> exceptions)
        {
            exceptions = exceptions ?? Enumerable.Empty<FileNotFoundException>();
            var result = $"Failed to load these dependencies: " + String.Join(", ", exceptions.Where(e => e != null).Select(e => e.FileName));
            return result;
        }

        [ItemNotNull]
        [NotNull]
        public IReadOnlyList<FileNotFoundException> LoadExceptions { get; }
    }

    public class InvalidTypeIdentifierException : AssemblyIndexerException
    {
        public InvalidTypeIdentifierException(string typeIdentifier, string message)
            : base($"\"{typeIdentifier}\" is not a valid Type Identifier. {message}")
        {
        }
    }

    public class UnambiguousTypeException : AssemblyIndexerException
    {
        /// <summary>
        /// The count in the message falls back to 0 when possibleMatches is null. The list itself
        /// is stored as given, so PossibleMatches can be null.
        /// </summary>
        public UnambiguousTypeException(string targetTypeIdentifier, IReadOnlyList<TypeDetails> possibleMatches)
            : base($"\"{targetTypeIdentifier}\" matches {possibleMatches?.Count ?? 0} types; no definitive match can be returned.")
        {
            TargetTypeIdentifier = targetTypeIdentifier;
            PossibleMatches = possibleMatches;
        }

        public string TargetTypeIdentifier { get; }
        
        public IReadOnlyList<TypeDetails> PossibleMatches { get; }
       
    }

}
