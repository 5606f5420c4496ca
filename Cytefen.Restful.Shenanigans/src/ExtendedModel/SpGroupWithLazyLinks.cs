/*
 * Builds a SharePoint group member from an Atom XML entry, copying its scalar properties at once
 * and deferring its owner and user list to lazy fetches. The constructor checks its arguments,
 * reads the entry's xml:base url, and wraps two fetches in AsyncLazy values. Each fetch gets an
 * HTTP client for the site url and finds the matching rel link in the entry. GetRestResult then
 * joins the base and the href and downloads the body, which ModelConverter turns into members.
 * Each fetch starts when its value is first requested, and the result is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Authentication.AzureContextProvider;
using Cytefen.Logging;
using Cytefen.Model.Extensions;
using Cytefen.Model.SharePoint;
using Cytefen.Restful.Shenanigans.ModelConverters;
using Cytefen.Restful.Shenanigans.ResultParser;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Restful.Shenanigans.ExtendedModel
{
    public class SpGroupWithLazyLinks : Member
    {
        private const string OwnerRelLink = "http://schemas.microsoft.com/ado/2007/08/dataservices/related/Owner";
        private const string UsersRelLink = "http://schemas.microsoft.com/ado/2007/08/dataservices/related/Users";

        public SpGroupWithLazyLinks(IAzureContextProvider contextProvider, XElement entry, ILogger logger)
        {
            if (contextProvider == null)
            {
                throw new ArgumentException(nameof(contextProvider));
            }

            if (entry == null)
            {
                throw new ArgumentException(nameof(entry));
            }

            // Link hrefs in the entry are relative to this base, so a missing base would leave no
            // usable request url.
            var baseWithApi = entry.Attribute(CommonXNamespaces.xml + "base")?.Value;
            if (string.IsNullOrWhiteSpace(baseWithApi))
            {
                throw new Exception($"Could not find a base url in element: {entry}");
            }

            // Removing every '/_api/' gives the site url the context provider needs; for example,
            // a base of 'site/_api/' becomes 'site'.
            var baseUrl = baseWithApi?.Replace("/_api/", "");

            // The entry is captured, so its links are read only when Owner is first requested; a
            // missing Owner link makes GetRestResult throw then, not here.
            Owner = new AsyncLazy<Member>(async () =>
            {
                var httpClient = await contextProvider.GetUserHttpClientAsync(baseUrl).ConfigureAwait(false);
                // Rel values are compared ignoring case under the current culture, and the first
                // match wins.
                var link       = entry.Elements(CommonXNamespaces.xmlns + "link").FirstOrDefault(lnk => lnk.Attribute("rel")?.Value.Equals(OwnerRelLink, StringComparison.CurrentCultureIgnoreCase) == true);
                // The response root is converted as a single owner entry; XDocument.Parse throws
                // if the body is not XML.
                return ModelConverter.FromXmlEntry<Member>(XDocument.Parse(await GetRestResult(httpClient, link, baseWithApi).ConfigureAwait(false)).Root, logger);
            });

            Users = new AsyncLazy<List<Member>>(async () =>
            {
                var httpClient = await contextProvider.GetUserHttpClientAsync(baseUrl).ConfigureAwait(false);
                var link       = entry.Elements(CommonXNamespaces.xmlns + "link").FirstOrDefault(lnk => lnk.Attribute("rel")?.Value.Equals(UsersRelLink, StringComparison.CurrentCultureIgnoreCase) == true);
                // The root's entry children are the group's users; a root without any leaves the
                // result list empty.
                var response   = XDocument.Parse(await GetRestResult(httpClient, link, baseWithApi).ConfigureAwait(false)).Root?.Elements(CommonXNamespaces.xmlns + "entry");
                var result     = new List<Member>();
                if (response != null)
                {
                    foreach (var resultItem in response)
                    {
                        var member = ModelConverter.FromXmlEntry<Member>(resultItem, logger);
                        // Each user's principal type is derived from its integer form after
                        // conversion, just as the group's own type is at the end of the
                        // constructor.
                        member.SetPrincipalTypeBasedOnPrincipalTypeAsInt();
                        result.Add(member);
                    }
                }

                return result;
            });

            // fill missing from model
            var basePropertiesAsModel = ModelConverter.FromXmlEntry<Member>(entry, logger);
            // The converter returns a separate Member, so its scalar values are copied field by
            // field onto this instance.
            Email            = basePropertiesAsModel.Email;
            // LoginName receives the Email value, so code reading LoginName sees an email address.
            LoginName        = basePropertiesAsModel.Email; // because everything else was imported wrongly...
            Description      = basePropertiesAsModel.Description;
            HasEditPermission = basePropertiesAsModel.HasEditPermission;
            HasViewPermission = basePropertiesAsModel.HasViewPermission;
            Id               = basePropertiesAsModel.Id;
            InvitedBy        = basePropertiesAsModel.InvitedBy;
            IsExternal       = basePropertiesAsModel.IsExternal;
            IsDomainGroup    = basePropertiesAsModel.IsDomainGroup;
            IsMemberOfGroup  = basePropertiesAsModel.IsMemberOfGroup;
            InvitedOn        = basePropertiesAsModel.InvitedOn;
            IsActive         = basePropertiesAsModel.IsActive;
            PrincipalTypeAsInt = basePropertiesAsModel.PrincipalTypeAsInt;
            Title            = basePropertiesAsModel.Title;
            // This must follow the PrincipalTypeAsInt copy, because the principal type is derived
            // from that value.
            this.SetPrincipalTypeBasedOnPrincipalTypeAsInt();
        }
        public AsyncLazy<Member> Owner { get; set; }
        public AsyncLazy<List<Member>> Users { get; set; }

        private async Task<string> GetRestResult(HttpClient httpClient, XElement link, string baseWithApi)
        {
            // A null link, from a rel with no match, and a missing href attribute both end up in
            // the throw below.
            var href = link?.Attribute("href")?.Value;
            if (string.IsNullOrWhiteSpace(href))
            {
                // The message names the Owner rel even when it is the Users link that is missing.
                throw new Exception($"Cannot find href or link element for {OwnerRelLink} in {link?.Parent}");
            }

            // The href is appended unchanged; for example, a base ending in '/_api/' plus
            // 'Web/SiteGroups(5)/Owner' gives the full request url.
            var url = baseWithApi + href;
            // GetStringAsync throws HttpRequestException on a non-success status, and that
            // exception surfaces to whoever awaits Owner or Users.
            var httpResult = await httpClient.GetStringAsync(url).ConfigureAwait(false);
            return httpResult;
        }
    }
}
