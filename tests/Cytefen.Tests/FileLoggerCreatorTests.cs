/*
 * Creates a file logger under a unique name, logs one information line and one error, and polls
 * the log file until the error text appears or the tries run out.
 */
using System;
using System.IO;
using System.Threading;
using Cytefen.Connect.Lormenex.Logging;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Cytefen.Tests
{
    public class FileLoggerCreatorTests
    {
        [Fact]
        public void ErrorIsWrittenToTheTypesLogFileAndInformationIsNot()
        {
            // A GUID in the name gives each run a fresh log file, so lines from earlier runs can't
            // satisfy the checks.
            var name = "FileLoggerCreatorTest" + Guid.NewGuid().ToString("N");
            // The same path the creator builds (its folder and a backslash before the file name).
            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cytefen AS", "Cytefen Connect", "Log");
            var logFile = logFolder + "\\" + name + ".log";

            var logger = FileLoggerCreator.CreateFileLogger<FileLoggerCreatorTests>(name);
            logger.LogInformation("not an error");
            logger.LogError(new InvalidOperationException("boom"), "Upload of {File} failed", "a.msg");

            // The file sink is buffered and flushed every 10 seconds.
            string text = "";
            // Sixty tries at 500 ms allow up to 30 seconds, well past the 10-second flush. The
            // loop stops as soon as "boom" has been read.
            for (var i = 0; i < 60 && !text.Contains("boom"); i++)
            {
                Thread.Sleep(500);
                if (File.Exists(logFile))
                {
                    // FileShare.ReadWrite lets the file be read while the logger still holds it
                    // open for writing.
                    using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        text = reader.ReadToEnd();
                }
            }

            // The {File} placeholder is filled with a.msg and the exception follows. The
            // information line is absent because only errors reach this file.
            Assert.Contains("[ERR] Upload of a.msg failed", text);
            Assert.Contains("InvalidOperationException: boom", text);
            Assert.DoesNotContain("not an error", text);
        }
    }
}
