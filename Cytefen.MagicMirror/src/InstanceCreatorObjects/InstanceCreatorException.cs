/*
 * Abstract root exception for instance-creation errors, letting callers catch all subclasses
 * through one type.
 */
using JetBrains.Annotations;
using System;

namespace Cytefen.MagicMirror.InstanceCreatorObjects
{

    [PublicAPI]
    public abstract class InstanceCreatorException : Exception
    {
        /// <summary>
        /// Protected constructors mirror Exception's three standard overloads.
        /// </summary>
        protected InstanceCreatorException() { }
        protected InstanceCreatorException(string message) : base(message) { }
        protected InstanceCreatorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
