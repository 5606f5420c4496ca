/*
 * Serialises reads, writes and deletes of local text files within this process by locking on one
 * object per path. The lock objects sit in a dictionary keyed case-insensitively on the trimmed
 * path. Paths are compared only as strings, so relative and absolute spellings of the same file
 * get separate locks. Each operation has a variant that swallows exceptions, or returns null for
 * reads, and writes can also be retried asynchronously.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.Controllers.UtilityFunctions
{
    public static class LocalFileAccessor
    {
        static readonly ConcurrentDictionary<string, object> FileAccessLocks =
            new ConcurrentDictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
        
        static readonly Random Random = new Random();

        public static void DeleteFile(string filePath)
        {
            filePath = ValidateAndNormalizeFilePath(filePath);

            lock (FileAccessLocks.GetOrAdd(filePath, _ => new object()))
            {
                File.Delete(filePath);
            }
        }

        public static void DeleteFileIgnoreExceptions(string path)
        {
            // Every exception is discarded, including the argument error for a null or blank path.
            try
            {
                DeleteFile(path);
            }
            catch
            {
            }
        }

        public static string ReadTextFile(string filePath)
        {
            filePath = ValidateAndNormalizeFilePath(filePath);

            lock (FileAccessLocks.GetOrAdd(filePath, _ => new object()))
            {
                return File.ReadAllText(filePath);
            }
        }

        public static string ReadTextFileOrNullOnException(string path)
        {
            try
            {
                return ReadTextFile(path);
            }
            catch
            {
                return null;
            }
        }

        public static void WriteTextFile(string filePath, string fileContent)
        {
            filePath = ValidateAndNormalizeFilePath(filePath);
            // Null content writes an empty file rather than failing.
            fileContent = fileContent ?? string.Empty;

            lock (FileAccessLocks.GetOrAdd(filePath, _ => new object()))
            {
                File.WriteAllText(filePath, fileContent);
            }
        }

        public static void WriteTextFileIgnoreExceptions(string path, string content)
        {
            try
            {
                WriteTextFile(path, content);
            }
            catch
            {
            }
        }

        public static async Task WriteTextFileWithRetryAsync(string filePath, string fileContent)
        {
            filePath = ValidateAndNormalizeFilePath(filePath);
            fileContent = fileContent ?? string.Empty;

            // Yielding first hands the task back to the caller before the first write attempt
            // runs.
            await Task.Yield();
            var fileLock = FileAccessLocks.GetOrAdd(filePath, _ => new object());
            var didWrite = false;
            var attempts = 0;
            IOException latestIoException = null;

            // Makes up to three attempts. After each IOException, including the last one, it waits
            // a random 250 to 750 ms. Other exceptions, such as UnauthorizedAccessException, leave
            // the loop at once.
            while (!didWrite && attempts < 3)
            {
                attempts++;

                try
                {
                    lock (fileLock)
                    {
                        File.WriteAllText(filePath, fileContent);
                        didWrite = true;
                    }
                }
                catch (IOException ex)
                {
                    latestIoException = ex;
                    await Task.Delay(250 + (int)(Random.NextDouble() * 500.0));
                }
            }

            if (!didWrite && latestIoException != null)
            {
                // Reached only when all three attempts failed; the last IOException is rethrown.
                throw latestIoException;
            }
        }

        private static string ValidateAndNormalizeFilePath(string filePath)
        {
            // Throws for a null, empty or whitespace path. Surrounding spaces are removed, so "
            // a.txt" and "a.txt" share one lock.
            Guard.IsNotNullOrWhiteSpace(filePath, nameof(filePath));
            filePath = filePath.Trim();

            return filePath;
        }
    }
}
