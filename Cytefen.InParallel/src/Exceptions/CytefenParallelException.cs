/*
 * Exception type that only passes a message to the base Exception.
 */
using System;

namespace Cytefen.InParallel.Exceptions;

public class CytefenParallelException : Exception
{
    public CytefenParallelException(string message) : base(message)
    {
    }
}
