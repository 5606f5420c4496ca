/*
 * Raised by UrlTools.GetParentFolderUrl for a bare host URL; keeps that URL in Url and in the
 * message.
 */
namespace Cytefen.UrlUtilities.Exceptions
{
    public class IsHostUrlException : UrlUtilitiesException
    {
        public string Url { get; }

        public IsHostUrlException(string url, string message = null) :
            base($"$Url ({url}) is HostUrl. {message}")
        {
            Url = url;
        }
    }
}
