/*
 * Produces the next name in a numbered series by finding or adding an underscore counter just
 * before the extension, zero-padded to at least the given width.
 */
using System.Text.RegularExpressions;

namespace Cytefen.Restful.Shenanigans.Tools
{
    public class FileNameGenerator
    {
        public static string GetNextFileNameByCounter(string fileName, int minimumNumberOfPostFixDigits = 3)
        {
            var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileName);
            var fileNameExtension = System.IO.Path.GetExtension(fileName);

            if (string.IsNullOrWhiteSpace(fileNameWithoutExtension))
            {
                throw new System.Exception("Invalid file name");
            }

            // With the default width of 3 the pattern is _\d{3,10}$, so "report_007.txt" matches
            // and "report_07.txt" does not.
            var regexPattern = @"_\d{" + minimumNumberOfPostFixDigits + @",10}$";

            var orderMatch = Regex.Match(fileNameWithoutExtension, regexPattern);
            var orderNumber = 1;
            if (orderMatch.Success)
            {
                if (int.TryParse(orderMatch.Value.Substring(1), out var existingNumber))
                {
                    // Example: "report_007.txt" gives 8 and returns "report_008.txt", while
                    // "report.txt" has no match and returns "report_001.txt". A 10-digit counter
                    // above int.MaxValue fails TryParse, so its suffix stays in place and _001 is
                    // appended after it.
                    orderNumber = existingNumber + 1;
                    fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - orderMatch.Value.Length);
                }
            }

            // The D format pads but never truncates, so 999 + 1 yields "_1000".
            return fileNameWithoutExtension + "_" + orderNumber.ToString("D" + minimumNumberOfPostFixDigits) + fileNameExtension;
        }
    }
}
