/*
 * Signals that no site collection url could be derived from the given url, which is kept in Url; a
 * null message still leaves a trailing newline.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class CouldNotDetermineSiteCollectionException: Exception
    {
        public string Url { get; }
        public CouldNotDetermineSiteCollectionException(string fromUrl, string message = null, Exception innerException = null)
            : base($"Could not determine SiteCollection-url form Url: {fromUrl}\n{message}", innerException)
        {
            Url = fromUrl;
        }
    }
}
