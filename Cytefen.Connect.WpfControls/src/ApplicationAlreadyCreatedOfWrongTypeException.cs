/*
 * Exception raised when a WPF Application already exists but is not of the requested type; it
 * carries that type and names it in its message.
 */
using System;
using System.Windows;

namespace Cytefen.Connect.WpfControls
{
    public class ApplicationAlreadyCreatedOfWrongTypeException : Exception
    {
        private static string CreateMessage(Type applicationType)
            => "WPF Application of type: " + applicationType?.FullName + " already created.";

        public ApplicationAlreadyCreatedOfWrongTypeException(Type currentApplicationType): base(CreateMessage(currentApplicationType))
        {
            CurrentApplicationType = currentApplicationType;
        }

        /// <summary>
        /// Declared nullable because the message builder accepts a null type and then leaves the
        /// type name blank.
        /// </summary>
        public Type? CurrentApplicationType { get; }
    }
}
