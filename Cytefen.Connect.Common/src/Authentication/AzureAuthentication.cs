/*
 * Signs a user in through MSAL as a public client and hands out the resulting access token string.
 * LoginAsync runs under a static semaphore shared by every instance. It rebuilds the static client
 * app, points the token cache helper at this instance's cache file, then tries a silent token for
 * the first cached account and falls back to an interactive account-selection prompt.
 * GetAuthenticatedHttpClient reads the stored token and IsLoggedIn flag, calling LoginAsync first
 * when not logged in.
 */
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.LoggerHelp;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Connect.Common.Authentication
{
    public class AzureAuthentication
    {
        /// <summary>
        /// Static with count 1 and max 1, so it acts as a mutex: only one LoginAsync runs at a time
        /// across all instances, and the finally block releases it.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        /// <summary>
        /// Overwritten only when a login succeeds; a failed login leaves the previous value in
        /// place.
        /// </summary>
        private string _bearerToken;

        private string[] _scopes;

        /// <summary>
        /// The only constructor always replaces this initial value with its argument.
        /// </summary>
        private string _tokenCacheFilePath = Configuration.CytefenTokenCachePathAndFileName;
        private LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Static and rebuilt on every LoginAsync call, so the most recent login from any instance
        /// decides which app all instances share.
        /// </summary>
        public static IPublicClientApplication PublicClientApp { get; private set; }

        public AzureAuthentication(string[] scopes, string tokenCacheFilePath)
        {
            _scopes = scopes;
            _tokenCacheFilePath = tokenCacheFilePath;

            _logger.LogVerbose("[AzureAuthentication]-CacheFilePath:{CacheFilePath} Scopes:{@Scopes}", _tokenCacheFilePath, scopes);
        }

        /// <summary>
        /// login async
        /// </summary>
        public async Task<bool> LoginAsync(bool forceRelogin = false)
        {
            _logger.LogInformation("[AzureAuthentication][LoginAsync] entered in method.");
            try
            {
                await semaphoreSlim.WaitAsync();

                PublicClientApp = PublicClientApplicationBuilder.Create(Configuration.ClientId)
                    .WithAuthority(AzureCloudInstance.AzurePublic, Configuration.Tenant, true)
                    .WithRedirectUri(Configuration.RedirectUrl)
                    .Build();

                _logger.LogVerbose("[AzureAuthentication][LoginAsync]-CacheFilePath:{CacheFilePath}", _tokenCacheFilePath);

                // The cache path is set on the static helper before serialization is enabled on
                // the new app's user cache, so the cache is bound only after its path is known.
                Cytefen.Connect.Azure.Base.TokenCacheHelper.CacheFilePath = _tokenCacheFilePath;

                Cytefen.Connect.Azure.Base.TokenCacheHelper.EnableSerialization(PublicClientApp.UserTokenCache);

                AuthenticationResult authResult = null;

                IPublicClientApplication app = PublicClientApp;
                IEnumerable<IAccount> accounts = await app.GetAccountsAsync();
                // With an empty cache this is null; MSAL's silent call then throws
                // MsalUiRequiredException, which routes control to the interactive path below.
                IAccount firstAccount = accounts.FirstOrDefault();

                try
                {
                    _logger.LogVerbose("[AzureAuthentication][LoginAsync] AcquireTokenSilent started.");
                    authResult = await app.AcquireTokenSilent(_scopes, firstAccount).ExecuteAsync()
                        .ConfigureAwait(false);

                    IsLoggedIn = true;
                    _logger.LogVerbose("[AzureAuthentication][LoginAsync] AcquireTokenSilent completed.");
                }
                catch (MsalUiRequiredException ex)
                {
                    _logger.LogError(ex, $"not able to AcquireTokenSilent in {{file}}", LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath("LoginAsync"));
                    // A MsalUiRequiredException happened on AcquireTokenSilentAsync. This indicates you need to call AcquireTokenAsync to acquire a token
                    try
                    {
                        // Prompts the user to pick an account, pre-selecting the first cached one
                        // when one exists.
                        _logger.LogVerbose("[AzureAuthentication][LoginAsync] AcquireTokenInteractive started.");
                        authResult = await app.AcquireTokenInteractive(_scopes)
                            .WithAccount(accounts.FirstOrDefault())
                            .WithPrompt(Prompt.SelectAccount)
                            .ExecuteAsync()
                            .ConfigureAwait(false);
                        IsLoggedIn = true;
                        _logger.LogVerbose("[AzureAuthentication][LoginAsync] AcquireTokenInteractive started.");
                    }
                    catch (MsalException msalex)
                    {
                        IsLoggedIn = false;
                        _logger.LogError(msalex, $"Something went wrong in {{file}}", LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath("LoginAsync"));
                    }
                    catch (Exception exp)
                    {
                        IsLoggedIn = false;
                        _logger.LogError(exp, $"Something went wrong in {{file}}", LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath("LoginAsync"));
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure of the silent call skips the interactive attempt and
                    // reports the user as not logged in.
                    IsLoggedIn = false;
                    _logger.LogError(ex, $"Something went wrong in {{file}}", LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath("LoginAsync"));
                }

                // Every branch above sets IsLoggedIn, and it is true only when authResult was
                // assigned, so reading AccessToken here needs no null check.
                if (IsLoggedIn)
                {
                    _bearerToken = authResult.AccessToken;
                    _logger.LogVerbose("[AzureAuthentication][LoginAsync] AccessToken returned successfuly.");
                }

                // ORs TLS 1.1 and 1.2 into the process-wide protocol flags and keeps any already
                // enabled. It runs whatever the token outcome, unless an exception reached the
                // outer catch.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Something went wrong in {{file}}", LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath("LoginAsync"));
            }
            finally
            {
                semaphoreSlim.Release();
            }

            _logger.LogInformation("[AzureAuthentication][LoginAsync] exited.");
            // If an exception reaches the outer catch before the token attempts, IsLoggedIn keeps
            // its value from the previous call.
            return IsLoggedIn;
        }

        /// <summary>
        /// gets authenticate http client
        /// </summary>
        public async Task<string> GetAuthenticatedHttpClient()
        {
            // Once IsLoggedIn is true, the stored token is returned as is, with no new login.
            if (!IsLoggedIn)
            {
                var loginOk = await LoginAsync().ConfigureAwait(false);
                if (!loginOk) throw new ArgumentException("Cannot login to Azure, Aborting");
            }

            return _bearerToken;
        }

        /// private class with undispoable httpclient
        class UndispoableHttpClient : HttpClient
        {
            /// <summary>
            /// Does nothing, so calling Dispose or leaving a using block does not release the base
            /// client's resources.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                //dont allow disposing
            }
        }
    }
}
