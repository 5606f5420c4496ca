/*
 * Holds a message and the requested boolean state; the base constructor gets no text because
 * Message is overridden, and ToString shows both with the stack trace.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class EnableCommentsException : Exception
    {
        public override string Message { get; }
        public bool StateToSet { get; }

        public EnableCommentsException(string message, bool stateToSet)
        {
            Message = message;
            StateToSet = stateToSet;
        }

        public override string ToString()
        {
            return $"Message: {Message} || StateToSet: {StateToSet} || Stacktrace: {StackTrace}";
        }
    }
}
