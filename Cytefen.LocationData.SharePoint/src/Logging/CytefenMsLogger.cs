/*
 * Adapts the Cytefen ILogger to a Microsoft.Extensions.Logging ILogger by mapping each Severity to
 * the matching Log method. Only the message is forwarded; the caller member, file, line and
 * timestamp are dropped.
 */
using Microsoft.Extensions.Logging;

namespace Cytefen.LocationData.SharePoint.Logging
{
    using System;
    using System.Runtime.CompilerServices;
    using Cytefen.Logging;

    public class CytefenMsLogger : ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger _msIlogger;
        
        public CytefenMsLogger(Microsoft.Extensions.Logging.ILogger msIlogger)
               {
                   _msIlogger = msIlogger;
               }
        
               /// <summary>
               /// Does nothing, and the wrapped logger is not disposed here.
               /// </summary>
               public void Dispose()
               {
               }
               
               public void Log(string message, Severity severity = Severity.Information, [CallerMemberName] string memberName= "", [CallerFilePath] string sourceFilePath = "",
       [CallerLineNumber] int sourceLineNumber = 0, DateTime? overrideTimestamp = null)
               {
                   // Severity values outside these five are ignored.
                   switch (severity)
                   {
                       case Severity.Debug:
                           // Debug and Information skip a null inner logger, while Warning, Error
                           // and Critical call it directly and would throw NullReferenceException.
                           _msIlogger?.LogDebug(message);
                           break;
                       case Severity.Information:
                           _msIlogger?.LogInformation(message);
                           break;
                       case Severity.Warning:
                           _msIlogger.LogWarning(message);
                           break;
                       case Severity.Error:
                           _msIlogger.LogError(message);
                           break;
                       case Severity.Critical:
                           _msIlogger.LogCritical(message);
                           break;
                   }
               }    }
}
