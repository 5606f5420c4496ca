/*
 * Concrete InstanceCreatorException with a required message and an optional inner exception that
 * defaults to null.
 */
using System;

namespace Cytefen.MagicMirror.InstanceCreatorObjects
{

    public class SetPropertyValuesException : InstanceCreatorException
    {
        public SetPropertyValuesException(string message, Exception innerException=null)
            : base(message, innerException)
        { }
    }
}
