using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Authentication.AzureContextProvider;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Model.Enums;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.User;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using CommunityToolkit.Diagnostics;

namespace Cytefen.Restful.Shenanigans.Information.Permission;

/// <summary>
///  Provider of securable information.
/// </summary>
[PublicAPI]
public class PermissionOperationProvider
{
    /// <summary>
    ///  Gets an <see cref="PermissionOperationProvider"/> for a given client provider. Each <see cref="PermissionOperationProvider"/> shall have its own provider.
    /// </summary>
    [NotNull]
    public static PermissionOperationProvider
        GetOrCreateSecurableInformationProvidersForAzureContextProvider([NotNull] CytefenHttpClientProvider clientProvider)
    {
        if (clientProvider == null)
            throw new ArgumentNullException(nameof(clientProvider));

        // Providers are cached per client provider for CacheTimeToLive, which is 24 hours. Calls
        // with the same client provider inside that window get the same instance back, along with
        // its role and item caches.
        return PerAzureContextProviderSecurableInformationCache.GetOrAdd(clientProvider, ce =>
        {
            // The expiry applies to this entry only. Once it runs out, the next call builds a
            // fresh provider with empty caches.
            ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
            return new PermissionOperationProvider(clientProvider);
        });
    }
    
    #region Creation and caching

    /// <summary>
    ///  Cache for <see cref="GetOrCreateSecurableInformationProvidersForAzureContextProvider"/>.
    /// </summary>
    [NotNull] private static readonly IAppCache PerAzureContextProviderSecurableInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    ///  How long cached entries are kept.
    /// </summary>
    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24d);

    /// <summary>
    ///  Initializes a new instance of the <see cref="PermissionOperationProvider"/> class.
    /// </summary>
    public PermissionOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
    {
        _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
        // The context provider is fetched once here and reused for every context lookup this
        // instance makes.
        _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
    }

    /// <summary>
    ///  Runtime client provider for invoking REST queries.
    /// </summary>
    [NotNull] private readonly CytefenHttpClientProvider _clientProvider;

    /// <summary>
    ///  The runtime context information provider for the <see cref="_clientProvider"/>.
    /// </summary>
    [NotNull] private readonly ContextInformationProvider _contextInformationProvider;

    /// <summary>
    /// Holds no entries from the code in this class. It is separate per instance, so clearing or
    /// expiring it touches no other provider.
    /// </summary>
    [NotNull] private readonly IAppCache _permissionItemCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    /// Holds no entries from the code in this class. Like the other per-instance caches, it is
    /// never shared between client providers.
    /// </summary>
    [NotNull] private readonly IAppCache _permissionItemByIdCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    ///  The role assignment properties to expand and select when obtaining securable information.
    /// </summary>
    [NotNull] private const string ObjectRestUrlSetupAppendix = "HasUniqueRoleAssignments,RoleAssignments";

    #endregion Creation and caching

    #region Browser operations

    /// <summary>
    ///  Get the web permission information from the given server relative Sharepoint web folder.
    /// </summary>
    /// <param name="siteUrl">The site containing the web.</param>
    /// <param name="webId">The unique identifier of the web to operate upon.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the web, may be cached.</returns>
    public async Task<SecurableInformation> GetSecurableFromWeb([NotNull] string siteUrl, Guid webId, [CanBeNull] ILogger logger = null)
    {
        // The web is looked up by site URL and id first. Its stored URLs then decide where the
        // permission read is made.
        var webInformation = await WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(_clientProvider)
                                                       .GetWebInformationAsync(siteUrl, webId)
                                                       .ConfigureAwait(false);

        return await GetSecurableFromWeb(webInformation, logger).ConfigureAwait(false);
    }

    /// <summary>
    ///  Get the web permission information from the given server relative Sharepoint web folder.
    /// </summary>
    /// <param name="webInformation">The web information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the web, may be cached.</returns>
    [NotNull]
    public Task<SecurableInformation> GetSecurableFromWeb([NotNull] WebInformation webInformation,
                                                          [CanBeNull]
                                                          ILogger logger = null)
        => MakeSecurableInformation(webInformation.Url, webInformation.ObjectRestUrl, false, logger);

    #endregion Browser operations

    #region Library operations

    /// <summary>
    ///  Get the library permission information from the given server relative Sharepoint library folder.
    /// </summary>
    /// <param name="listOrFolderUrl">The server relative path to the Sharepoint library folder or list to operate upon.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the library, may be cached.</returns>
    public async Task<SecurableInformation> GetSecurableFromLibrary([NotNull] string listOrFolderUrl,
                                                                    [CanBeNull] ILogger logger = null)
    {
        // The list is looked up first. Its parent web URL then serves as the context for the
        // permission read.
        var itemInformation = await ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(_clientProvider)
                                                         .GetListInformationAsync(listOrFolderUrl)
                                                         .ConfigureAwait(false);

        return await GetSecurableFromLibrary(itemInformation, logger).ConfigureAwait(false);
    }

    /// <summary>
    ///  Get the library permission information from the given server relative Sharepoint library folder.
    /// </summary>
    /// <param name="listInformation">The list information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the library, may be cached.</returns>
    [NotNull]
    public Task<SecurableInformation> GetSecurableFromLibrary([NotNull] ListInformation listInformation,
                                                               [CanBeNull]
                                                               ILogger logger = null)

        => MakeSecurableInformation(listInformation.ParentWebUrl, listInformation.ObjectRestUrl, false, logger);
    #endregion Library operations
    
    #region List operations

    /// <summary>
    ///  Get the list permission information from the given server relative Sharepoint list folder.
    /// </summary>
    /// <param name="listOrFolderUrl">The server relative path to the Sharepoint list folder or list to operate upon.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the list, may be cached.</returns>
    public async Task<SecurableInformation> GetSecurableFromList([NotNull] string listOrFolderUrl,
                                                                    [CanBeNull] ILogger logger = null)
    {
        // Reads the list the same way as the library overload does.
        var itemInformation = await ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(_clientProvider)
                                                         .GetListInformationAsync(listOrFolderUrl)
                                                         .ConfigureAwait(false);

        return await GetSecurableFromList(itemInformation, logger).ConfigureAwait(false);
    }

    /// <summary>
    ///  Get the list permission information from the given server relative Sharepoint list folder.
    /// </summary>
    /// <param name="listInformation">The list information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the list, may be cached.</returns>
    [NotNull]
    public Task<SecurableInformation> GetSecurableFromList([NotNull] ListInformation listInformation,
                                                              [CanBeNull] ILogger logger = null)
                                                                    
        => MakeSecurableInformation(listInformation.ParentWebUrl, listInformation.ObjectRestUrl, false, logger);

    #endregion List operations

    #region Item operations

    /// <summary>
    ///  Get the item permission information from the given  Sharepoint listand item identifier.
    /// </summary>
    /// <param name="listUrl">The server relative path to the Sharepoint list folder to operate upon.</param>
    /// <param name="id">The identifier of the item to operate upon.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the item, may be cached.</returns>
    public async Task<SecurableInformation> GetSecurableFromItem([NotNull] string listUrl, int id, [CanBeNull] ILogger logger = null)
    {
        var itemInformation = await ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(_clientProvider)
                                                         .GetItemWithMetadataInList(listUrl, id, logger)
                                                         .ConfigureAwait(false);

        // A missing item is raised as an exception instead of being passed down as null.
        if (itemInformation == null)
            throw new NoNullAllowedException($"Unable to find item with id {id} in list '{listUrl}'.");

        return await GetSecurableFromItem(itemInformation, logger).ConfigureAwait(false);
    }

    /// <summary>
    ///  Get the item permission information from the given server relative Sharepoint item folder.
    /// </summary>
    /// <param name="itemInformation">The list item information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the item, may be cached.</returns>
    [NotNull]
    public Task<SecurableInformation> GetSecurableFromItem([NotNull] ItemInformationWithMetadata itemInformation,
                                                           [CanBeNull]
                                                           ILogger logger = null)
        => MakeSecurableInformation(itemInformation.FileRef, itemInformation.ObjectRestUrl, true, logger);

    #endregion Item operations

    #region Folder operations

    /// <summary>
    ///  Get the folder permission information from the given server relative Sharepoint folder.
    /// </summary>
    /// <param name="folderUrl">The server relative path to the Sharepoint folder to operate upon.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the folder, may be cached.</returns>
    public async Task<SecurableInformation> GetSecurableFromFolder([NotNull] string folderUrl, [CanBeNull] ILogger logger = null)
    {
        // Only the folder part of the returned pair is used; the item information is dropped.
        var folderInformation = (await FolderOperationProvider.GetOrCreateFolderInformationProviderForAzureContextProvider(_clientProvider)
                                                              .GetFolderAndItemInformationAsync(folderUrl, logger)
                                                              .ConfigureAwait(false)).Item1;

        return await GetSecurableFromFolder(folderInformation, logger).ConfigureAwait(false);
    }

    /// <summary>
    ///  Get the folder permission information from the given server relative Sharepoint folder.
    /// </summary>
    /// <param name="folderInformation">The folder information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the folder, may be cached.</returns>
    [NotNull]
    public Task<SecurableInformation> GetSecurableFromFolder(
        [NotNull] Cytefen.SharePoint.Abstractions.Model.FileSystem.IFolder folderInformation,
        [CanBeNull]
        ILogger logger = null)
    {
        // Folders are addressed by their unique id through the item fields. The path is relative,
        // so MakeSecurableInformation puts the web URL in front of it.
        var parameterlessObjectRestUrl = $"/_api/web/getFolderById('{folderInformation.UniqueId}')/ListItemAllFields";

        // The sharing-information call is used because the target is a list item.
        return MakeSecurableInformation(folderInformation.ServerRelativeUrl, parameterlessObjectRestUrl, true, logger);
    }

    #endregion Folder operations

    #region File operations

    /// <summary>
    ///  Get the file permission information from the given server relative Sharepoint file path.
    /// </summary>
    /// <param name="fileUrl">The server relative path to the Sharepoint file to operate upon.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the file, may be cached.</returns>
    public async Task<SecurableInformation> GetSecurableFromFile([NotNull] string fileUrl, [CanBeNull] ILogger logger = null)
    {
        var itemInformation = await ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(_clientProvider)
                                                         .GetItemInformationAsync(fileUrl, logger)
                                                         .ConfigureAwait(false);

        // A missing item and an item that is not a file are both reported as not found.
        if (itemInformation?.File == null)
            throw new FolderNotFoundException(fileUrl);

        return await GetSecurableFromFile(itemInformation.File, logger).ConfigureAwait(false);
    }

    /// <summary>
    ///  Get the file permission information from the given server relative Sharepoint file path.
    /// </summary>
    /// <param name="fileInformation">The list item information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information about the file, may be cached.</returns>
    [NotNull]
    public Task<SecurableInformation> GetSecurableFromFile([NotNull] FileInformation? fileInformation,
                                                           [CanBeNull]
                                                           ILogger logger = null)
    {
        if (fileInformation == null)
            throw new ArgumentNullException(nameof(fileInformation));

        // Same as for folders: the file is addressed by its unique id through the item fields, and
        // the web URL is added later.
        var parameterlessObjectRestUrl = $"/_api/web/getFileById('{fileInformation.UniqueId}')/ListItemAllFields";

        return MakeSecurableInformation(fileInformation.ServerRelativeUrl, parameterlessObjectRestUrl, true, logger);
    }

    #endregion File operations

    #region Shared processing methods

    /// <summary>
    ///  Tools for rebuilding the securable information from webjob operations.
    /// </summary>
    /// <param name="securable">The securable to rebuild information about.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information.</returns>
    [NotNull]
    private Task<SecurableInformation> ReMakeSecurableInformation([NotNull] SecurableInformation securable, [CanBeNull] ILogger logger = null)
        => MakeSecurableInformation(securable.ContextInfoUrl, securable.ObjectRestUrl, securable.HasSharingInfo, logger);

    /// <summary>
    ///  This is the heart of this integration, obtains the security information from Sharepoint for the given REST url.
    ///  Handles the setup of URLs and obtains the security information from Sharepoint for the given REST url.
    /// </summary>
    /// <param name="contextInfoUrl">The context URL to use to determine the site or web to operate upon.</param>
    /// <param name="objectRestUrl">Url for the object to obtain security information about.</param>
    /// <param name="withSharingInformation">If true uses a larger but faster call to get more security information.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The securable information.</returns>
    private async Task<SecurableInformation> MakeSecurableInformation([NotNull] string contextInfoUrl,
                                                                      [NotNull] string objectRestUrl,
                                                                      bool withSharingInformation,
                                                                      [CanBeNull]
                                                                      ILogger logger = null)
    {
        // Null, empty or whitespace-only URLs are all rejected, because the request path is built
        // from this value.
        if (string.IsNullOrWhiteSpace(objectRestUrl))
            throw new ArgumentNullException(nameof(objectRestUrl));

        // make the context info url to know where to operate.
        var contextInfo = await _contextInformationProvider.GetContextInformationAsync(contextInfoUrl, logger).ConfigureAwait(false);
        var webUrl = contextInfo.WebFullUrl;

        // the lists return relative ListItemAllFields objectRestUrls when pulling the site info.
        if (!objectRestUrl.Contains(webUrl))
            objectRestUrl = webUrl + objectRestUrl;

        XElement xml;
        // Items, folders and files (flag true) are read with a POST to GetSharingInformation.
        // Webs, lists and libraries use a GET that expands and selects only the role assignment
        // fields.
        if (withSharingInformation==true)
        {
            xml = await MakeSecurableInformationWithSharingInformation(contextInfoUrl, objectRestUrl, logger).ConfigureAwait(false);
        }
        else
        {
            xml = await MakeSecurableInformationWithoutSharingInformation(contextInfoUrl, objectRestUrl, logger)
               .ConfigureAwait(false);
        }

        // The third argument is always true, and the XML comes from whichever of the two requests
        // was used. The object REST URL stored here is the full one, so operations that rebuild
        // from it keep working.
        var securable = SecurableInformation.RestXmlFactory.Create(webUrl,
                                                                   objectRestUrl,
                                                                   true, // has our permissions
                                                                   contextInfoUrl,
                                                                   xml!);

        return securable;
    }

    private async Task<XElement> MakeSecurableInformationWithSharingInformation([NotNull] string contextInfoUrl,
                                                      [NotNull]
                                                      string objectRestUrl,
                                                      [CanBeNull]
                                                      ILogger logger = null)
    {
        using var result =
            await SendRequestAsync(contextInfoUrl,
                                   objectRestUrl +
                                   "/GetSharingInformation?$expand=permissionsInformation,pickerSettings",
                                   HttpMethod.Post,
                                   logger);

        var xml = await result.Content.ReadAsXElementAsync().ConfigureAwait(false);
        // A body that does not parse to XML is raised as an exception rather than turning into a
        // null securable.
        return xml ?? throw new NoNullAllowedException();
    }

    private async Task<XElement> MakeSecurableInformationWithoutSharingInformation([NotNull] string contextInfoUrl,
                                                      [NotNull]
                                                      string objectRestUrl,
                                                      [CanBeNull]
                                                      ILogger logger = null)
    {
        using var result =
            await SendRequestAsync(contextInfoUrl,
                                   objectRestUrl +
                                   $"?$expand={ObjectRestUrlSetupAppendix}&$select={ObjectRestUrlSetupAppendix}",
                                   HttpMethod.Get,
                                   logger);

        var xml = await result.Content.ReadAsXElementAsync().ConfigureAwait(false);
        // A body that does not parse to XML is raised as an exception rather than turning into a
        // null securable.
        return xml ?? throw new NoNullAllowedException();
    }

    #endregion Shared processing methods

    #region Permission manipulations

    /// <summary>
    /// Remove all unique role assignments for a given securable and allow it to inherit permissions from its parent web or list.
    /// This will remove all folder permission assignments, if any.
    /// </summary>
    /// <param name="securable">The securable information about a list or library folder.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The resulting securable information with updated change metadata or null if the securable was unable to be restored.</returns>
    public async Task<(bool Success, SecurableInformation Securable, string Message)> ResetRoleInheritance([NotNull] SecurableInformation securable, [CanBeNull] ILogger logger = null)
    {
        // When inheritance is already in place nothing is sent. The same securable comes back,
        // marked as a success, with a null message.
        if (securable.HasUniqueRoleAssignments == false)
            return (true, securable, null); // We succeeded...just not attempting to change anything

        var requestUrl = securable.ObjectRestUrl + "/ResetRoleInheritance";

        try
        {
            // The securable is rebuilt even when the status code shows a failure. The reason
            // phrase is returned as the message.
            using var result = await SendPostRequestAsync(securable, requestUrl, logger).ConfigureAwait(false);
            var success = result.IsSuccessStatusCode;

            var securableResult = await ReMakeSecurableInformation(securable,
                                                                   logger).ConfigureAwait(false);
            return (success, securableResult, result.ReasonPhrase);
        }
        catch (HttpRequestExceptionWithCode hx)
        {
            var message = hx.Message;
            // A server error gets a hint about permissions added to its message. Other codes keep
            // the original message. In both cases the securable is returned as it was.
            if (hx.StatusCode == 500)
            {
                // probably because we don't have permissions...there isn't a check.
                message = $"Error restoring permission inheritance. Usually caused by a lack of permissions, details: {message}.";
            }

            return (false, securable, message);
        }
    }

    /// <summary>
    /// Break all role assignments for a given securable, optionally copying the existing role assignments from its parent web or list to become local and overriding its parent, if any.
    /// </summary>
    /// <param name="securable">The securable information about a list or library folder.</param>
    /// <param name="copyRoleAssignments">True to copy role assignments to the Securable exactly; otherwise false (false will also remove the permission in this securable.</param>
    /// <param name="clearSubscopes">True to remove unique permissions at all levels (e.g., items within a list); otherwise false (This parameter is usually ignored if copyRoleAssignments is false).</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The resulting securable information with updated change metadata or null if the securable was unable to be restored.</returns>
    public async Task<(bool Success, SecurableInformation Securable, string Message)> BreakRoleInheritance([NotNull] SecurableInformation securable, bool copyRoleAssignments = true, bool clearSubscopes = false, [CanBeNull] ILogger logger = null)
    {
        // When the securable already has unique assignments nothing is sent, and the call reports
        // success without changing anything.
        if (securable.HasUniqueRoleAssignments == true)
            return (true, securable, null); // We succeeded...just not attempting to change anything

        // The flags are written in lower case, as "true" or "false", inside the call's argument
        // list. For example: BreakRoleInheritance(copyRoleAssignments=true, clearSubscopes=false).
        var requestUrl = securable.ObjectRestUrl + $"/BreakRoleInheritance(copyRoleAssignments={copyRoleAssignments.ToString().ToLowerInvariant()}, clearSubscopes={clearSubscopes.ToString().ToLowerInvariant()})";

        try
        {
            using var result = await SendPostRequestAsync(securable, requestUrl, logger).ConfigureAwait(false);
            var success = result.IsSuccessStatusCode;

            var securableResult = await ReMakeSecurableInformation(securable,
                                                                   logger).ConfigureAwait(false);
            return (success, securableResult, result.ReasonPhrase);
        }
        catch (Exception ex)
        {
            // Any exception, including a failure while rebuilding the securable, is turned into a
            // false result carrying the exception message.
            return (false, securable, ex.Message);
        }
    }

    /// <summary>
    /// Clear all non-LimitedAccess role assignments in a list or library folder securable.
    /// </summary>
    public async Task<(bool Success, SecurableInformation Securable)> ClearNonLimitedAccessRoleAssignments([NotNull]
                                                                                                            SecurableInformation
                                                                                                                securable,
                                                                                                            [CanBeNull]
                                                                                                            ILogger
                                                                                                                logger =
                                                                                                                null)
    {
        bool allRemoved = true;
        // Every listed principal except the limited-access ones (role None, no effective access)
        // is removed one after another. A false result does not stop the loop, but an exception
        // does. An empty list removes nothing and still reports success.
        foreach (var permission in securable.PrincipalsInformation.Where(p => p.RoleType != SecurableRoleType.None))
        {
            var removed = await RemoveRoleAssignmentWorker(securable,
                                                           permission.Id,
                                                           logger).ConfigureAwait(false);

            if (removed == false)
                allRemoved = false;
        }

        var success = allRemoved;
        // The securable is rebuilt once, after all removals, rather than after each one.
        var securableResult = await ReMakeSecurableInformation(securable, logger).ConfigureAwait(false);
        return (success, securableResult);
    }

     /// <summary>
    /// Remove a role assignment from a securable.
    /// </summary>
    /// <param name="securable">The securable information about a list or library folder.</param>
    /// <param name="user">The user to remove permissions for.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>A tuple indicating success and the securable information with updated change metadata or null if the securable was unable to be restored.</returns>
    [NotNull]
    public Task<(bool Success, SecurableInformation Securable)> RemoveRoleAssignment([NotNull] SecurableInformation securable, [NotNull] UserInformation user, [CanBeNull] ILogger logger = null)
        => RemoveRoleAssignment(securable, user.Id, logger);

    /// <summary>
    /// Remove a role assignment from a securable.
    /// </summary>
    /// <param name="securable">The securable information about a list or library folder.</param>
    /// <param name="principalId">The principal to remove permissions for.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>A tuple indicating success and the securable information with updated change metadata or null if the securable was unable to be restored.</returns>
    public async Task<(bool Success, SecurableInformation Securable)> RemoveRoleAssignment([NotNull] SecurableInformation securable, int principalId, [CanBeNull] ILogger logger = null)
    {
        // A principal with no assignment usually gives a non-success status and a false result.
        // The securable is still rebuilt.
        var changed = await RemoveRoleAssignmentWorker(securable,
                                                       principalId,
                                                       logger).ConfigureAwait(false);

        // return the updated securable.
        var securableResult = await ReMakeSecurableInformation(securable, logger).ConfigureAwait(false);
        return (changed, securableResult);
    }

    /// <summary>
    /// Remove a role assignment from a securable.
    /// </summary>
    /// <param name="securable">The securable information about a list or library folder.</param>
    /// <param name="principalId">The principal to remove permissions for.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>True if the permission was successfully removed.</returns>
    /// <remarks>Unlike <see cref="RemoveRoleAssignment(SecurableInformation, int, ILogger)"/> this does not regenerate the securable information.</remarks>
    private async Task<bool> RemoveRoleAssignmentWorker([NotNull] SecurableInformation securable, int principalId, [CanBeNull] ILogger logger = null)
    {
        // Changes to inherited assignments are refused here, before any request is made. The check
        // relies on the flag captured when this securable was built.
        if (securable.HasUniqueRoleAssignments == false)
            throw new ConstraintException("Cannot change inherited Role Assignments.");

        // The assignment is removed by principal id with a DELETE request, which also carries the
        // form digest.
        var requestUrl = $"{securable.ObjectRestUrl}/RoleAssignments/GetByPrincipalId({principalId})";

        using var result = await SendDeleteRequestAsync(securable, requestUrl, logger).ConfigureAwait(false);
        return result.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds a role assignment to a securable.
    /// </summary>
    /// <param name="securable">The securable information about a list or library folder.</param>
    /// <param name="user">The user to set the roles for.</param>
    /// <param name="role">The role to set.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>A tuple indicating success and the securable information with updated change metadata or null if the securable was unable to be restored.</returns>
    public async Task<(bool Success, SecurableInformation Securable)> AddRoleAssignment([NotNull] SecurableInformation securable, [NotNull] UserInformation user, RoleType role, [CanBeNull] ILogger logger = null)
    {
        // Role assignments can only be added to a securable that has unique assignments, so
        // inheritance has to be broken first.
        if (securable.HasUniqueRoleAssignments == false)
            throw new ConstraintException("Cannot change inherited Role Assignments.");

        // The role id comes from the per-role cache, so repeat adds of the same role skip the
        // lookup request.
        var roleId = await GetRoleDefinitionIdByType(securable.ContextInfoUrl, role, logger).ConfigureAwait(false);
        var requestUrl = $"{securable.ObjectRestUrl}/RoleAssignments/AddRoleAssignment(principalId={user.Id},roleDefId={roleId})";

        using var result = await SendPostRequestAsync(securable, requestUrl, logger).ConfigureAwait(false);
        var success = result.IsSuccessStatusCode;

        // return the updated securable.
        var securableResult = await ReMakeSecurableInformation(securable, logger).ConfigureAwait(false);
        return (success, securableResult);
    }


    /// <summary>
    /// Obtains the default role definition identifier from the site based on the given type, regardless of the web.
    /// </summary>
    /// <param name="contextInfoUrl">The context URL to use to determine the site or web to operate upon.</param>
    /// <param name="roleType">The default role type to obtain the identifier for.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The role definition identifier.</returns>
    [NotNull]
    public Task<int> GetRoleDefinitionIdByType([NotNull] string contextInfoUrl, RoleType roleType, [CanBeNull] ILogger logger = null)
        => GetRoleDefinitionIdById(contextInfoUrl, (int)roleType, logger);

    /// <summary>
    /// The cache of roles that we've used for determining row role metadata.
    /// </summary>
    [NotNull] private readonly IAppCache _roleTypeCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    /// Obtains the role definition identifier from the site based on the given default type, regardless of the web.
    /// </summary>
    /// <param name="contextInfoUrl">The context URL to use to determine the site or web to operate upon.</param>
    /// <param name="roleType">The default role type to obtain the identifier for.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    /// <returns>The role definition identifier.</returns>
    public async Task<int> GetRoleDefinitionIdById([NotNull] string contextInfoUrl, int roleType, [CanBeNull] ILogger logger = null)
    {
        // this query returns the exact same value for all webs.
        var value = await _roleTypeCache.GetOrAddAsync(roleType, async ce =>
        {
            ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
            
            // The context lookup runs only on a cache miss.
            var contextInfo = await _contextInformationProvider.GetContextInformationAsync(contextInfoUrl, logger).ConfigureAwait(false);
            var requestUrlToDefault = $"{contextInfo.WebFullUrl}/_api/web/RoleDefinitions/GetByType({roleType})/Id";
            
            using var result = await SendRequestAsync(contextInfoUrl,
                                                      requestUrlToDefault,
                                                      HttpMethod.Get,
                                                      logger).ConfigureAwait(false);
            // A request or parse failure throws out of the factory. In that case the role id is
            // not cached, and the next call tries again.
            return await result.ReadContentAsInt().ConfigureAwait(false);
        }).ConfigureAwait(false);

        return value;
    }
    #endregion Permission manipulations
    #region HttpClient operations

    /////////////////////////////////////////////////////////////////////////////////////////////
    //  Below this point are exotic REST calls, all routerd through the above functions.       //
    /////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    ///  HttpClient.GetAsync(requestUrl) with a complete request URL appended to the weburl. e.g., webUrl + requestUrl.
    /// </summary>
    /// <param name="securable">The securable information.</param>
    /// <param name="requestUrl">The request url to append.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    [NotNull]
    private Task<HttpResponseMessage> SendGetRequestAsync([NotNull] SecurableInformation securable, [NotNull] string requestUrl, [CanBeNull] ILogger logger = null)
        => SendRequestAsync(securable, requestUrl, HttpMethod.Get, logger);

    /// <summary>
    ///  HttpClient.PostAsync(requestUrl) with a complete request URL appended to the weburl. e.g., webUrl + requestUrl.
    /// </summary>
    /// <param name="securable">The securable information.</param>
    /// <param name="requestUrl">The request url to append.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    [NotNull]
    private Task<HttpResponseMessage> SendPostRequestAsync([NotNull] SecurableInformation securable, [NotNull] string requestUrl, [CanBeNull] ILogger logger = null)
        => SendRequestAsync(securable, requestUrl, HttpMethod.Post, logger);

    /// <summary>
    ///  HttpClient.DeleteAsync(requestUrl) with a complete request URL appended to the weburl. e.g., webUrl + requestUrl.
    /// </summary>
    /// <param name="securable">The securable information.</param>
    /// <param name="requestUrl">The request url to append.</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    [NotNull]
    private Task<HttpResponseMessage> SendDeleteRequestAsync([NotNull] SecurableInformation securable, [NotNull] string requestUrl, [CanBeNull] ILogger logger = null)
        => SendRequestAsync(securable, requestUrl, HttpMethod.Delete, logger);

    /// <summary>
    ///  HttpClient.GetAsync/PostAsync/DeleteAsync... securable.
    /// </summary>
    /// <param name="securable">The securable information.</param>
    /// <param name="requestUrl">The request url to append.</param>
    /// <param name="requestMethod">The request method (e.g., GET, PUT, POST, DELETE, etc...)</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    [NotNull]
    private Task<HttpResponseMessage> SendRequestAsync([NotNull] SecurableInformation securable, [NotNull] string requestUrl, [NotNull] HttpMethod requestMethod, [CanBeNull] ILogger logger = null)
        => SendRequestAsync(securable.ContextInfoUrl, requestUrl, requestMethod, logger);

    /// <summary>
    ///  HttpClient.GetAsync/PostAsync/DeleteAsync... securable.
    /// </summary>
    /// <param name="contextInfoUrl">The context URL to use to determine the site or web to operate upon.</param>
    /// <param name="requestUrl">The request url to append.</param>
    /// <param name="requestMethod">The request method (e.g., GET, PUT, POST, DELETE, etc...)</param>
    /// <param name="logger">An optional logger for recording process actions and timing.</param>
    private async Task<HttpResponseMessage> SendRequestAsync([NotNull] string contextInfoUrl, [NotNull] string requestUrl, [NotNull] HttpMethod requestMethod, [CanBeNull] ILogger logger = null)
    {
        // just get the url
        var contextInfo = await _contextInformationProvider.GetContextInformationAsync(contextInfoUrl, logger).ConfigureAwait(false);
        var weburl = contextInfo.WebFullUrl;

        // create a context and client for that web url
        var client = await _clientProvider.GetCytefenHttpClientAsync(weburl)
                                          .ConfigureAwait(false);

        // do the request
        var request = new HttpRequestMessage(requestMethod, requestUrl);

        try
        {
            // Each request asks the server to close the connection once it has replied, so pooled
            // connections are not reused across these calls.
            request.Headers.ConnectionClose = true;
            // The verb is sent both as the real HTTP method and in the X-HTTP-Method header. For
            // example, Delete becomes "DELETE".
            request.Headers.Add("X-HTTP-Method", requestMethod.ToString().ToUpperInvariant());

            // this header doesn't appear to be required when changing role assignments
            if (requestMethod != HttpMethod.Get)
                request.Headers.Add("X-RequestDigest", contextInfo.FormDigestValue);

            return await client.SendAsync(request).ConfigureAwait(false);
        }
        catch (HttpRequestExceptionWithCode hx)
        {
            // The status code is read here but not used. The original exception is rethrown with
            // its stack trace intact.
            var code = hx.StatusCode;
            throw;
        }
    }

    #endregion HttpClient operations
}
