/*
 * Declares capability flags for a SharePoint endpoint, and a provider that resolves those flags
 * asynchronously for each URL.
 */
using JetBrains.Annotations;
using System.Threading.Tasks;

namespace Cytefen.Model.Information
{
	public interface ISharePointCapabilities
	{

		bool SupportsResourcePaths { get; }

		bool SupportsGettingByUrl { get; }

	}

	/// <summary>
	/// The annotations declare that neither the returned task nor its result is null, and that the
	/// call has no side effects.
	/// </summary>
	[PublicAPI]
	public interface ISharePointCapabilitiesProvider
	{

		/// <summary>
		/// Gets SP capabilities
		/// </summary>
		/// <returns>the capabilities</returns>
		[NotNull, ItemNotNull, Pure]
		Task<ISharePointCapabilities> GetCapabilitiesAsync(string url);

	}

}
