// Stand-in for Microsoft.Graph 4.x, written from this project's callers: the request builders
// and requests of /me, /me/drive, /me/joinedTeams, /teams/{id} and /groups/{id}/drive/root.
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public abstract class BaseRequestBuilder
    {
        protected BaseRequestBuilder(string requestUrl, GraphServiceClient client)
        {
            RequestUrl = requestUrl;
            Client = client;
        }

        public string RequestUrl { get; }

        public GraphServiceClient Client { get; }
    }

    /// <summary>A GET of one entity of type T.</summary>
    public class EntityRequest<T> : BaseRequestBuilder
    {
        public EntityRequest(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        /// <summary>
        /// Unlike the real SDK, these requests have no Select, Expand, Header or QueryOption
        /// methods and Request() takes no options, so each GET goes to the bare resource path.
        /// </summary>
        public async Task<T> GetAsync(CancellationToken cancellationToken = default)
        {
            var json = await Client.GetStringAsync(RequestUrl, cancellationToken).ConfigureAwait(false);
            return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json);
        }
    }

    public class UserRequestBuilder : BaseRequestBuilder
    {
        public UserRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public DriveRequestBuilder Drive => new DriveRequestBuilder(RequestUrl + "/drive", Client);

        public UserJoinedTeamsCollectionRequestBuilder JoinedTeams => new UserJoinedTeamsCollectionRequestBuilder(RequestUrl + "/joinedTeams", Client);

        public EntityRequest<User> Request() => new EntityRequest<User>(RequestUrl, Client);
    }

    public class DriveRequestBuilder : BaseRequestBuilder
    {
        public DriveRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public DriveItemRequestBuilder Root => new DriveItemRequestBuilder(RequestUrl + "/root", Client);

        public EntityRequest<Drive> Request() => new EntityRequest<Drive>(RequestUrl, Client);
    }

    public class DriveItemRequestBuilder : BaseRequestBuilder
    {
        public DriveItemRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public EntityRequest<DriveItem> Request() => new EntityRequest<DriveItem>(RequestUrl, Client);
    }

    public class TeamRequestBuilder : BaseRequestBuilder
    {
        public TeamRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public EntityRequest<Team> Request() => new EntityRequest<Team>(RequestUrl, Client);
    }

    public class TeamsCollectionRequestBuilder : BaseRequestBuilder
    {
        public TeamsCollectionRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public TeamRequestBuilder this[string id] => new TeamRequestBuilder(RequestUrl + "/" + System.Uri.EscapeDataString(id), Client);
    }

    public class GroupRequestBuilder : BaseRequestBuilder
    {
        public GroupRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public DriveRequestBuilder Drive => new DriveRequestBuilder(RequestUrl + "/drive", Client);
    }

    public class GroupsCollectionRequestBuilder : BaseRequestBuilder
    {
        public GroupsCollectionRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public GroupRequestBuilder this[string id] => new GroupRequestBuilder(RequestUrl + "/" + System.Uri.EscapeDataString(id), Client);
    }

    public class UserJoinedTeamsCollectionRequestBuilder : BaseRequestBuilder
    {
        public UserJoinedTeamsCollectionRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public UserJoinedTeamsCollectionRequest Request() => new UserJoinedTeamsCollectionRequest(RequestUrl, Client);
    }

    /// <summary>A GET of one page of the user's joined teams; the page links to the next one.</summary>
    public class UserJoinedTeamsCollectionRequest : BaseRequestBuilder
    {
        public UserJoinedTeamsCollectionRequest(string requestUrl, GraphServiceClient client) : base(requestUrl, client)
        {
        }

        public async Task<IUserJoinedTeamsCollectionPage> GetAsync(CancellationToken cancellationToken = default)
        {
            var json = await Client.GetStringAsync(RequestUrl, cancellationToken).ConfigureAwait(false);
            var page = new UserJoinedTeamsCollectionPage();
            if (string.IsNullOrEmpty(json))
            {
                return page;
            }

            var response = JsonSerializer.Deserialize<CollectionResponse<Team>>(json);
            if (response?.Value != null)
            {
                page.CurrentPage = response.Value;
            }

            if (!string.IsNullOrEmpty(response?.NextLink))
            {
                page.NextPageRequest = new UserJoinedTeamsCollectionRequest(response.NextLink, Client);
            }

            return page;
        }
    }

    /// <summary>
    /// In the real SDK this page is itself an IList&lt;Team&gt;; here it is no list, so its teams
    /// are read only through CurrentPage.
    /// </summary>
    public interface IUserJoinedTeamsCollectionPage
    {
        IList<Team> CurrentPage { get; }

        UserJoinedTeamsCollectionRequest NextPageRequest { get; }
    }

    public class UserJoinedTeamsCollectionPage : IUserJoinedTeamsCollectionPage
    {
        public IList<Team> CurrentPage { get; internal set; } = new List<Team>();

        public UserJoinedTeamsCollectionRequest NextPageRequest { get; internal set; }
    }
}
