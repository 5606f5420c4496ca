/*
 * Supplies access tokens for an MSAL public client application, trying the token cache first and
 * falling back to interactive sign-in. The constructor cleans the scopes, builds the client
 * application with a logging callback, and attaches its user token cache to the given cache
 * helper. GetAccessTokenAsync holds a process-wide semaphore while it resolves an account, gets a
 * token silently or interactively, and runs the consent step before returning the token string.
 * The chosen account is kept in a field, so later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using Microsoft.Toolkit.Diagnostics;
using LogLevel = Microsoft.Identity.Client.LogLevel;

namespace Cytefen.Connect.Controllers.Authentication;

public class MsalPublicAccessTokenProvider : IAccessTokenProvider
{
    private readonly ILogger                 _logger;
    private readonly MsalCacheHelper         _cacheHelper;
    private readonly IPublicClientApplication _clientApplication;
    private readonly IReadOnlyList<string>   _scopes;

    /// <summary>
    /// Static, so every instance shares it and at most one token acquisition runs at a time in the
    /// process, keeping interactive prompts and cache writes from overlapping.
    /// </summary>
    private static readonly SemaphoreSlim LazySemaphore = new SemaphoreSlim(1);
    
    /// <summary>
    /// Starts as the constructor argument or null, is filled from the cache or the interactive
    /// result on first use, and is then reused.
    /// </summary>
    private IAccount? _account;

    public MsalPublicAccessTokenProvider(string clientId, string redirectUrl, IEnumerable<string> scopes, ILogger logger, MsalCacheHelper cacheHelper,
                                         IAccount? account = null)
    {
        Guard.IsNotNullOrWhiteSpace(clientId, nameof(clientId));
        Guard.IsNotNullOrWhiteSpace(redirectUrl, nameof(redirectUrl));
        Guard.IsNotNull(scopes, nameof(scopes));
        Guard.IsNotNull(logger, nameof(logger));
        Guard.IsNotNull(cacheHelper, nameof(cacheHelper));

        _logger      = logger;
        _cacheHelper = cacheHelper;
        _account     = account;

        // Drops blank entries, trims the rest and removes exact duplicates, so [" User.Read",
        // "User.Read", ""] becomes ["User.Read"].
        _scopes = scopes.Where(s => !string.IsNullOrWhiteSpace(s))
                        .Select(s => s.Trim()).Distinct().ToList();

        // Checked after filtering, so a list of only blank strings fails here despite passing the
        // null check.
        Guard.IsNotEmpty(_scopes, nameof(scopes));

        // Targets the public Azure cloud with accounts from any organisation directory; true turns
        // on authority validation.
        _clientApplication = PublicClientApplicationBuilder.Create(clientId)
                                                           .WithAuthority(AzureCloudInstance.AzurePublic, AadAuthorityAudience.AzureAdMultipleOrgs, true)
                                                           .WithRedirectUri(redirectUrl)
                                                           .WithLogging(LoggingCallback)
                                                           .Build();

        // Must follow Build because the user token cache belongs to the built application.
        cacheHelper.RegisterCache(_clientApplication.UserTokenCache);
    }

    private void LoggingCallback(LogLevel level, string message, bool containsPii)
    {
        // Messages flagged as containing personal data are dropped at every level.
        if (containsPii) return;

        switch (level)
        {
            case LogLevel.Always:
                // Loglevel Always is represents messages that are printed irrespective of the LogLevel
                // This is primarily to enable adding Msal Version text or Exception if any if Logging is enabled
                // always log as Debug Level
                _logger.LogDebug(message);
                break;
            case LogLevel.Error:
                _logger.LogError(message);
                break;
            case LogLevel.Warning:
                _logger.LogWarning(message);
                break;
            case LogLevel.Info:
                _logger.LogInformation(message);
                break;
            case LogLevel.Verbose:
                _logger.LogDebug(message);
                break;
            default:
                // Any level not mapped above throws instead of being ignored.
                throw new ArgumentOutOfRangeException(nameof(level), level, null);
        }
    }

    public async Task<string> GetAccessTokenAsync()
    {
        // Released in the finally block on every exit path, including MSAL exceptions.
        await LazySemaphore.WaitAsync().ConfigureAwait(false);

        try
        {
            // Looks in the cache only when no account is held; takes the first cached account, or
            // stays null if the cache is empty.
            _account ??= (await _clientApplication.GetAccountsAsync())?.FirstOrDefault();

            AuthenticationResult? result = null;

            if (_account != null)
            {
                try
                {
                    result = await _clientApplication.AcquireTokenSilent(_scopes, _account)
                                                     .ExecuteAsync()
                                                     .ConfigureAwait(false);
                }
                catch (MsalUiRequiredException)
                {
                    try
                    {
                        // MSAL raises MsalUiRequiredException when the user must interact; the
                        // prompt is pre-filled with the known account.
                        result = await _clientApplication.AcquireTokenInteractive(_scopes)
                                                         .WithAccount(_account)
                                                         .ExecuteAsync()
                                                         .ConfigureAwait(false);
                    }
                    catch (MsalException) { throw; }
                }
                catch (MsalException e)
                {
                    // This is an multiple_matching_tokens_detected error, so we need to remove the account, it's irrecoverable otherwise
                    // https://github.com/AzureAD/microsoft-authentication-library-for-dotnet/issues/2657#issuecomment-1881208397
                    if (e.ErrorCode == "multiple_matching_tokens_detected")
                    {
                        // The field is not cleared, so the removed account still guides the
                        // interactive sign-in below and stays in use for later calls.
                        await _clientApplication.RemoveAsync(_account)
                                                .ConfigureAwait(false);

                        try
                        {
                            // NoPrompt keeps MSAL from forcing an account selection or consent
                            // screen.
                            result = await _clientApplication.AcquireTokenInteractive(_scopes)
                                                             .WithAccount(_account)
                                                             .WithPrompt(Prompt.NoPrompt)
                                                             .ExecuteAsync()
                                                             .ConfigureAwait(false);
                        }
                        catch (MsalException) { throw; }
                    }
                    else
                        throw;
                }
            }
            else
            {
                // We don't have an account, so we'll have to select one or add one
                result = await _clientApplication.AcquireTokenInteractive(_scopes)
                                                 .WithPrompt(Prompt.SelectAccount)
                                                 .ExecuteAsync()
                                                 .ConfigureAwait(false);

                // Remembers the picked account so the next call can take the silent route.
                _account = result?.Account;
            }

            if (result != null)
            {
                // Awaited only after a token was obtained and before it is returned, while the
                // semaphore is still held.
                await EnsureConsent.EnsureMeStaticallyOnceAsync(_cacheHelper, _account, _logger)
                                   .ConfigureAwait(false);

                return result.AccessToken;
            }

            // Covers a null result from the acquisition calls, which would otherwise surface as a
            // null reference.
            throw new InvalidOperationException("Exception in MsalPublicAccessTokenProvider-GetAccessTokenAsync Unable to get Access Token. Result of retrieve operation was null.");
        }
        catch (MsalException) { throw; }
        catch (Exception)     { throw; }
        finally
        {
            LazySemaphore.Release();
        }
    }
}
