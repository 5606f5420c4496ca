using System;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public static class LoggerUtility
    {
        /// <summary>
        /// Writes the error to the local file log and to the shared log; a logger that does not
        /// exist yet is skipped.
        /// </summary>
        public static void LogError(Exception exception, string className, string methodName, ILogger localFileLogger, ILogger logger)
        {
            localFileLogger?.LogError(exception, "[{ClassName}][{MethodName}] something went wrong", className, methodName);
            logger?.LogError(exception, "[{ClassName}][{MethodName}] something went wrong", className, methodName);
        }
    }
}
