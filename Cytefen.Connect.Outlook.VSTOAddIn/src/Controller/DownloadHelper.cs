using System;
using System.Diagnostics;
using System.Net;
using System.Text;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Downloads a SharePoint file the way the user's browser does: the file's address is opened
    /// in the default browser, which signs in and saves or shows it.
    /// </summary>
    public static class DownloadHelper
    {
        public static void OpenBrowserWithFileURI(string fileUri)
        {
            Process.Start(new ProcessStartInfo(fileUri) { UseShellExecute = true });
        }
    }

    /// <summary>
    /// Exception texts for the log that include the inner exceptions.
    /// </summary>
    public static class ExceptionTextExtensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, and the HTTP status of the
        /// response when there is one.
        /// </summary>
        public static string GetExceptionMessageWithInner(this WebException webException)
        {
            var text = new StringBuilder();
            if (webException.Response is HttpWebResponse response)
            {
                text.Append($"HTTP {(int)response.StatusCode} {response.StatusDescription}: ");
            }

            for (Exception exception = webException; exception != null; exception = exception.InnerException)
            {
                if (exception != webException)
                {
                    text.Append(" ---> ");
                }

                text.Append(exception.Message);
            }

            return text.ToString();
        }

        /// <summary>
        /// ToString of the exception (its ToString already lists the inner exceptions, each
        /// after " ---> ").
        /// </summary>
        public static string ToStringWithInner(this Exception exception)
        {
            return exception.ToString();
        }
    }
}
