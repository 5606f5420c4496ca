/*
 * Lets callers obtain an access token string asynchronously, without knowing how it is acquired.
 */
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.Authentication;

public interface IAccessTokenProvider
{
    Task<string> GetAccessTokenAsync();
}
