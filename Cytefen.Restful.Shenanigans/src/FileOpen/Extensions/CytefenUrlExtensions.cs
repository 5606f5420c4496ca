using System;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.FileOpen.Extensions
{
  /// <summary>
  /// Extension methods for the CytefenUrl class
  /// </summary>
  internal static class CytefenUrlExtensions
  {
    /// <summary>
    /// Gets the origin site for the url as a string including protocol prefix
    /// </summary>
    /// <param name="url">
    /// Url provided as an CytefenUrl instance
    /// </param>
    /// <returns>
    /// A string holding the origin site for the url argument
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// Thrown if any arguments are not provided
    /// </exception>
    [NotNull]
    public static string GetOrigin( [NotNull] this CytefenUrl url )
    {
      // Argument check
      if ( string.IsNullOrWhiteSpace( url ) )
      {
        // A null url has to be caught here, because the Uri constructor would throw a less clear
        // exception.
        throw new ArgumentNullException( nameof( url ) );
      }

      // Build uri
      Uri uri = new Uri( url );

      return uri.GetLeftPart( UriPartial.Authority );
    }

    /// <summary>
    /// Gets the parent folder for the url provided as an argument
    /// </summary>
    /// <param name="url">
    /// Url provided as an CytefenUrl instance
    /// </param>
    /// <returns>
    /// The parent folder for the provided url argument
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// Thrown if any arguments are not provided
    /// </exception>
    [NotNull]
    public static CytefenUrl GetParentUrl( [NotNull] this CytefenUrl url )
    {
      // Argument check
      if ( string.IsNullOrWhiteSpace( url ) )
      {
        // An empty url is rejected here, which also keeps LastIndexOf below from being called on
        // an empty string.
        throw new ArgumentNullException( nameof( url ) );
      }

      // Build parent url
      string @string = url;

      return (CytefenUrl) @string.Substring( 0, @string.LastIndexOf( "/", StringComparison.OrdinalIgnoreCase ) );
    }
  }
}
