/*
 * Joins exception messages for the REST exception types that use it.
 */
namespace Cytefen.Restful.Shenanigans.Exceptions
{
    internal static class RestfulExceptionTools
    {
        public static string TryAppendMessageOnNewLine(string baseMessage, string additionalMessage)
        {
            // Only null skips the join: an empty string still gives the base text plus a bare
            // newline.
            if (additionalMessage == null)
            {
                return baseMessage;
            }

            return baseMessage + "\n" + additionalMessage;
        }
    }
}
