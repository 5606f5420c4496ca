/*
 * Builds and caches the list of Microsoft Teams the signed-in user has joined, with each team's
 * web and library addresses, using Microsoft Graph. GetTeamsAsync reads a JSON cache file in the
 * user's app data folder and queries Graph only when the file gives no teams, then saves the
 * result. InvalidateGetSaveTeamsCacheAsync deletes the file first to force that query. The Graph
 * query walks pages of joined teams and starts one task per team. Teams that have a group drive
 * are collected into a shared list under a lock. Teams whose drive was not found are remembered
 * and skipped, and a Forbidden reply stops later Graph queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Microsoft.Graph;
using Newtonsoft.Json;
using Configuration = Cytefen.Connect.Azure.Base.Configuration;
using Team = Cytefen.Connect.ViewModel.Team;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Singleton that handles teams and it's drive location.
    /// </summary>
    public class TeamsController
    {
        /// <summary>
        /// Created by the static initializer, so a failing constructor check makes every use of
        /// TeamsController throw TypeInitializationException.
        /// </summary>
        public static TeamsController Instance { get; } = new();

        /// <summary>
        /// Set once Graph answers Forbidden. Afterwards every Graph fetch returns an empty list,
        /// and nothing resets it for the lifetime of the singleton.
        /// </summary>
        private bool _hasCrashedAlready;

        private TeamsController()
        {
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
            {
                throw new ArgumentException("'UserEmailId' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));
            }

            if (string.IsNullOrEmpty(Configuration.UserAppDataFolder))
            {
                throw new ArgumentException("'UserAppDataFolder' cannot be null or empty.", nameof(Configuration.UserAppDataFolder));
            }

            if (string.IsNullOrEmpty(Configuration.QuickAccessTeamsCacheFileName))
            {
                throw new ArgumentException("'QuickAccessTeamsCacheFileName' cannot be null or empty.", nameof(Configuration.QuickAccessTeamsCacheFileName));
            }
        }

        /// <summary>
        /// Guards the shared teams list, which the per-team tasks add to concurrently.
        /// </summary>
        private readonly object _teamResultsLock = new();

        private readonly Authentication.CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;

        /// <summary>
        /// All operations against cache file must use SemaphoreSlim
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlim = new(initialCount: 1, maxCount: 1);
        /// <summary>
        /// Kept separate from SemaphoreSlim because InvalidateGetSaveTeamsCacheAsync holds it while
        /// calling GetTeamsAsync, and SemaphoreSlim is not reentrant.
        /// </summary>
        private static readonly SemaphoreSlim InvalidateSemaphoreSlim = new(initialCount: 1, maxCount: 1);

        /// <summary>
        /// Teams whose group drive returned ResourceNotFound are skipped on later fetches. The set
        /// is static and is never cleared during the process. It is written from parallel tasks,
        /// so every Add and lookup is done under a lock on the set.
        /// </summary>
        private static HashSet<string> BrokenTeams = new();

        public async Task<List<Team>> GetTeamsAsync()
        {
            await SemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                var teams = GetTeamsFromCache();
                // A null or empty cached list counts as missing. An empty Graph result is saved,
                // but it is fetched again on every call.
                if (teams == null || teams.Count <= 0)
                {
                    teams = await GetTeamsFromGraphAsync();
                    SaveTeamsToCache(teams: teams);
                }

                return teams;
            }
            catch
            {
                throw;
            }
            finally
            {
                SemaphoreSlim.Release();
            }
        }

        private void InvalidateCache()
        {
            try
            {
                UtilityFunctions.LocalFileAccessor.DeleteFileIgnoreExceptions(path: GetCacheFilePathWithName());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gives an empty list when the file is missing or its read yields null, and null when it
        /// holds JSON null. Both send GetTeamsAsync to Graph.
        /// </summary>
        private List<Team> GetTeamsFromCache()
        {
            var result = new List<Team>();
            try
            {
                var filePath = GetCacheFilePathWithName();
                if (System.IO.File.Exists(path: filePath))
                {
                    var settingsResult = UtilityFunctions.LocalFileAccessor.ReadTextFileOrNullOnException(path: filePath);
                    if (settingsResult != null)
                    {
                        result = JsonConvert.DeserializeObject<List<Team>>(value: settingsResult);
                        return result;
                    }
                }
            }
            catch
            {
                throw;
            }

            return result;
        }

        private void SaveTeamsToCache(List<Team> teams)
        {
            try
            {
                var filePath = GetCacheFilePathWithName();
                // The list, even when empty, replaces the file's content.
                var serializeObject = JsonConvert.SerializeObject(value: teams);
                UtilityFunctions.LocalFileAccessor.WriteTextFileIgnoreExceptions(
                    path: filePath,
                    content: serializeObject);
            }
            catch
            {
                throw;
            }
        }

        public async Task<List<Team>> InvalidateGetSaveTeamsCacheAsync()
        {
            await InvalidateSemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // The file is deleted before GetTeamsAsync takes its semaphore, which is what
                // makes that call go to Graph.
                InvalidateCache();
                return await GetTeamsAsync();
            }
            catch
            {
                throw;
            }
            finally
            {
                InvalidateSemaphoreSlim.Release();
            }
        }

        private async Task<List<Team>> GetTeamsFromGraphAsync()
        {
            if (_hasCrashedAlready)
            {
                return new List<Team>();
            }

            var teams = new List<Team>();
            var teamTasks = new List<Task>();
            try
            {
                var graphClient = _authHandler.GetGraphServiceClient();

                _ = (await graphClient.Me.Request().GetAsync()).Mail;

                // Joined teams arrive in pages. The loop follows NextPageRequest until it is null
                // or fetching it fails.
                var joinedTeamsCollectionPage = await graphClient.Me.JoinedTeams.Request().GetAsync().ConfigureAwait(continueOnCapturedContext: false);
                var pageNo = 0;
                while (joinedTeamsCollectionPage != null)
                {
                    var graphTeamsWithDrive = joinedTeamsCollectionPage.CurrentPage;

                    if (BrokenTeams.Count > 0)
                    {
                        // Drops teams that an earlier fetch found without a drive, so they are not
                        // queried again.
                        graphTeamsWithDrive = RemoveAnyBrokenTeam(graphTeams: graphTeamsWithDrive);
                    }

                    var nextPageRequest = joinedTeamsCollectionPage.NextPageRequest;

                    pageNo++;

                    // Select is lazy: the team tasks start when AddRange below enumerates it, so
                    // they run while the next page is being fetched.
                    var graphTeamTasks = graphTeamsWithDrive.Select(async graphTeamItem =>
                    {
                        try
                        {
                            var team = new Team
                            {
                                Id = graphTeamItem.Id,
                                Name = graphTeamItem.DisplayName
                            };

#pragma warning disable SA1027 // Use tabs correctly
                            // The team's own WebUrl comes from a separate Teams request; the
                            // library addresses come from the group drive root below.
                            var graphTeam = await graphClient.Teams[graphTeamItem.Id].Request().GetAsync().ConfigureAwait(continueOnCapturedContext: false);
#pragma warning restore SA1027 // Use tabs correctly
                            team.Url = graphTeam.WebUrl;

                            DriveItem graphDrive = null;
                            try
                            {
#pragma warning disable SA1027 // Use tabs correctly
                                graphDrive = await graphClient.Groups[graphTeamItem.Id].Drive.Root.Request().GetAsync().ConfigureAwait(continueOnCapturedContext: false);
#pragma warning restore SA1027 // Use tabs correctly
                            }
                            catch (ServiceException e)
                            {
                                // Only ResourceNotFound records the team as broken and leaves
                                // graphDrive null. Any other service error is rethrown and
                                // swallowed by the empty catch, so that team is simply left out.
                                if (e.Error.Code.Equals("ResourceNotFound"))
                                {
                                    lock (BrokenTeams)
                                    {
                                        BrokenTeams.Add(graphTeamItem.Id);
                                    }
                                }
                                else throw;
                            }

                            // Teams without a drive root are not added to the result.
                            if (graphDrive != null)
                            {
                                var teamLibraryUrlToBeDecoded = graphDrive.WebUrl;
                                // The team address is the library address up to its last slash:
                                // .../sites/Team%20A/Shared%20Documents gives .../sites/Team%20A.
                                // Decoding then turns %20 into spaces.
                                var teamUrlToBeDecoded = teamLibraryUrlToBeDecoded.TrimEnd('/').Substring(startIndex: 0, length: teamLibraryUrlToBeDecoded.LastIndexOf(value: '/'));
                                team.LibraryUrl = HttpUtility.UrlDecode(str: teamLibraryUrlToBeDecoded);
                                team.WebUrl = HttpUtility.UrlDecode(str: teamUrlToBeDecoded);

                                lock (_teamResultsLock)
                                {
                                    teams.Add(item: team);
                                }
                            }
                        }
                        catch
                        {
                        }
                    });

                    teamTasks.AddRange(collection: graphTeamTasks);

                    // A failed next-page request ends the loop without error; tasks already
                    // started are still awaited.
                    try
                    {
                        if (nextPageRequest != null)
                        {
                            joinedTeamsCollectionPage = await nextPageRequest.GetAsync().ConfigureAwait(continueOnCapturedContext: false);
                        }
                        else
                        {
                            joinedTeamsCollectionPage = null;
                        }
                    }
                    catch
                    {
                        joinedTeamsCollectionPage = null;
                    }
                }

                // Each team task catches its own exceptions, so this wait ends with only the teams
                // that succeeded collected.
                await Task.WhenAll(tasks: teamTasks);
            }
            catch (ServiceException e)
            {
                // Any ServiceException outside the team tasks, such as from the Me or JoinedTeams
                // requests, is logged, and the teams collected so far are returned. Only Forbidden
                // also sets _hasCrashedAlready.
                if (e?.StatusCode != null && e.StatusCode == HttpStatusCode.Forbidden)
                {
                    _hasCrashedAlready = true;
                }

                _logger.LogError(e.ToString());
            }
            catch
            {
                throw;
            }

            return teams;
        }

        /// <summary>
        /// Works on a copy, so the page list being iterated is never changed. Each lookup locks the
        /// set because team tasks may add to it concurrently.
        /// </summary>
        private IList<Microsoft.Graph.Team> RemoveAnyBrokenTeam(IList<Microsoft.Graph.Team> graphTeams)
        {
            var graphTeamsWithDrive = graphTeams.ToList();

            foreach (var graphTeam in graphTeams)
            {

                bool isBroken;
                lock (BrokenTeams)
                {
                    isBroken = BrokenTeams.Contains(item: graphTeam.Id);
                }

                if (isBroken)
                {
                    graphTeamsWithDrive.Remove(item: graphTeam);
                }
            }

            return graphTeamsWithDrive;
        }

        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        private void EnsureFolder(string folderPath)
        {
            System.IO.Directory.CreateDirectory(path: folderPath);
        }

        /// <summary>
        /// Uses the same per-email folder as the settings cache, with one fixed file name from
        /// QuickAccessTeamsCacheFileName.
        /// </summary>
        private string GetCacheFilePathWithName()
        {
            var settingsLocationFolderPath = Path.Combine(path1: Configuration.UserAppDataFolder, path2: CytefenConnectContext.Instance.UserEmailId);
            EnsureFolder(folderPath: settingsLocationFolderPath);
            var fileName = Configuration.QuickAccessTeamsCacheFileName;
            var fullFilePath = settingsLocationFolderPath + "\\" + fileName;
            return fullFilePath;
        }
    }
}
