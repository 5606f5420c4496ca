/*
 * Abstract base exception whose only constructor is protected and parameterless, so subclasses get
 * the default message.
 */
using System;

namespace Cytefen.LocationData.Abstraction.Exceptions
{
    public abstract class LocationException : Exception
    {
        protected LocationException() : base()
        {

        }
    }
}
