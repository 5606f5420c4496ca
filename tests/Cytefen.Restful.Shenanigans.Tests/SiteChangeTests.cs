/*
 * Tests two write operations, setting a choice column's options and clearing an item's role
 * assignments, against the Server fake and Web URL imported through the static using. Each fake
 * answers the contextinfo request with ContextInfo and records the requests the test cares about.
 * Assertions are made on those recorded URIs, which show what was sent and what was held back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.Permission;
using Xunit;
using static Cytefen.Restful.Shenanigans.Tests.UploadAndListPagingTests;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// Changes sent to a SharePoint Online web: a choice column's options and the role assignments
    /// of an item, against replies the test gives.
    /// </summary>
    public class SiteChangeTests
    {
        /// <summary>
        /// OData data and metadata namespaces, used to build the Atom and XML replies below.
        /// </summary>
        private const string D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private const string M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        /// <summary>The reply of _api/contextinfo for the web, which is also its site collection.</summary>
        internal static readonly string ContextInfo =
            $@"<d:GetContextWebInformation xmlns:d=""{D}"" xmlns:m=""{M}"">
                 <d:FormDigestTimeoutSeconds m:type=""Edm.Int32"">1800</d:FormDigestTimeoutSeconds><d:FormDigestValue>0x1234</d:FormDigestValue>
                 <d:SiteFullUrl>{Web}</d:SiteFullUrl><d:WebFullUrl>{Web}</d:WebFullUrl>
               </d:GetContextWebInformation>";

        /// <summary>
        /// Matches on the path alone, ignoring case, so the contextinfo request is recognised
        /// whatever its query; both fakes answer it before anything else.
        /// </summary>
        internal static bool IsContextInfo(HttpRequestMessage request) =>
            request.RequestUri.AbsolutePath.EndsWith("/_api/contextinfo", StringComparison.OrdinalIgnoreCase);

        [Fact]
        public async Task AWebColumnsChoicesAreRefusedBeforeAnythingIsSent()
        {
            // A field feed with a single entry describing a Choice column named Status, returned
            // for every GET.
            var fields = $@"<feed xmlns=""http://www.w3.org/2005/Atom"" xmlns:d=""{D}"" xmlns:m=""{M}""><entry><content type=""application/xml""><m:properties>
                              <d:Id m:type=""Edm.Guid"">6c1b6f52-7d45-4b8e-9b1a-2f3c4d5e6f70</d:Id><d:InternalName>Status</d:InternalName><d:Title>Status</d:Title>
                              <d:FieldTypeKind m:type=""Edm.Int32"">6</d:FieldTypeKind><d:TypeAsString>Choice</d:TypeAsString>
                              <d:SchemaXml>&lt;Field Type=""Choice"" Name=""Status"" /&gt;</d:SchemaXml>
                            </m:properties></content></entry></feed>";
            var changes = new List<string>();
            // Any request that is neither contextinfo nor a GET is recorded as a change and
            // answered with empty JSON.
            var server = new Server(request =>
            {
                if (IsContextInfo(request)) return ContextInfo;
                if (request.Method == HttpMethod.Get) return fields;
                changes.Add(request.RequestUri.ToString());
                return "{}";
            });

            // The result carries any failure in its Exception instead of throwing.
            var result = await new FieldOperationProvider(new CytefenHttpClientProvider(server, Web))
                .SetChoiceFieldChoicesAsync("/sites/s", "Status", new[] { "Open", "Closed" });

            Assert.IsType<NotSupportedException>(result.Exception);
            // No non-GET request was recorded, so the refusal happens before any change is sent.
            Assert.Empty(changes);
        }

        [Fact]
        public async Task ClearingKeepsTheLimitedAccessPrincipals()
        {
            var deleted = new List<string>();
            // Every request apart from contextinfo gets an empty Atom entry; DELETE URIs are
            // recorded.
            var server = new Server(request =>
            {
                if (IsContextInfo(request)) return ContextInfo;
                if (request.Method == HttpMethod.Delete) deleted.Add(request.RequestUri.ToString());
                return @"<entry xmlns=""http://www.w3.org/2005/Atom"" />";
            });
            var item = Web + "/_api/web/lists(guid'0b5c2a1e-3f4d-4c5b-8a9e-1d2c3b4a5f60')/items(4)";
            // Unique role assignments with three principals: one with Edit, one whose RoleType is
            // None, and one with View.
            var securable = new SecurableInformation
            {
                HasUniqueRoleAssignments = true, HasSharingInfo = true, WebUrl = Web, ContextInfoUrl = Web, ObjectRestUrl = item,
                PrincipalsInformation =
                {
                    new PrincipalInformation { Id = 11, RoleType = SecurableRoleType.Edit },
                    new PrincipalInformation { Id = 12, RoleType = SecurableRoleType.None },
                    new PrincipalInformation { Id = 13, RoleType = SecurableRoleType.View }
                }
            };

            var (success, _) = await new PermissionOperationProvider(new CytefenHttpClientProvider(server, Web)).ClearNonLimitedAccessRoleAssignments(securable);

            Assert.True(success);
            // Only principals 11 and 13 are deleted, in list order; principal 12, whose RoleType
            // is None, gets no DELETE. The URIs are unescaped first, so encoding of the
            // parentheses does not affect the comparison.
            Assert.Equal(new[] { item + "/RoleAssignments/GetByPrincipalId(11)", item + "/RoleAssignments/GetByPrincipalId(13)" }, deleted.Select(Uri.UnescapeDataString));
        }
    }
}
