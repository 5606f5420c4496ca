/*
 * Tests the placeholder step of a chunked upload, the paging of RenderListDataAsStream, and
 * reading a stream that cannot seek. Also holds Server, an HttpMessageHandler that is its own
 * IHttpClientProvider; a per-test function maps each request to a JSON reply, and a null reply
 * becomes 400. SiteChangeTests uses Server and Web as well.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.RenderList;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// A chunked upload's placeholder step and the pages of RenderListDataAsStream, against a
    /// SharePoint Online web whose replies the test gives.
    /// </summary>
    public class UploadAndListPagingTests
    {
        /// <summary>
        /// Web URL used in requests and as Server's BaseAddress.
        /// </summary>
        internal const string Web = "https://contoso.sharepoint.com/sites/s";

        [Fact]
        public async Task AChunkedUploadWithoutOverwriteDoesNotTakeOverAnExistingFile()
        {
            // Docs/report.pdf exists: the file lookup finds it, and an add without overwrite is refused.
            var server = new Server(request => request.Method == HttpMethod.Get ? "{}"
                : request.RequestUri.ToString().Contains("overwrite=false") ? null : "{}");
            var provider = new FileOperationProvider(new CytefenHttpClientProvider(server, Web));
            var client = new CytefenHttpClient(server.Client, new Uri(Web));

            // The refused add surfaces as EnsureFileExistsException instead of writing over the
            // existing file.
            await Assert.ThrowsAsync<EnsureFileExistsException>(() => provider.EnsureFileExistAsync(client, Web, Web + "/Docs", "report.pdf", false, "digest"));
        }

        [Fact]
        public async Task ItemsHeldOverFromTheLastServerBatchComeOnTheNextPage()
        {
            // The first batch holds one row and a NextHref to continue; the second holds two rows
            // and no NextHref, so it is the last.
            var batches = new[] { "{\"Row\":[{\"ID\":\"1\"}],\"NextHref\":\"?Paged=TRUE&p_ID=1\"}", "{\"Row\":[{\"ID\":\"2\"},{\"ID\":\"3\"}]}" };
            var sent = 0;
            // sent advances on each request, so requests get the batches in order; a third request
            // would index past the array and throw.
            var reader = new RenderListDataAsStream(new CytefenHttpClientProvider(new Server(request => batches[sent++]), Web));

            var page = await reader.GetItemsAsync(Web + "/Docs", pageSize: 2, webUrl: Web);
            // The next-page delegate is null when there is no further page.
            var next = page.GetNextPageWithCancelSupport == null ? null : await page.GetNextPageWithCancelSupport(null);

            // Both pages joined must give 1, 2, 3 in order, so the row left over beyond the page
            // size of 2 is not lost.
            Assert.Equal(new[] { 1, 2, 3 }, page.Items.Concat(next?.Items ?? Array.Empty<Information.Item.ItemInformationWithMetadata>()).Select(i => i.Id));
        }

        [Fact]
        public async Task AnUploadStreamThatCannotSeekIsReadWhole()
        {
            // A decompressing stream, like a network or request body stream, can neither seek nor tell its position.
            var packed = new MemoryStream();
            // leaveOpen keeps packed usable after the compressor is disposed, and the dispose
            // writes out the gzip data.
            using (var zip = new GZipStream(packed, CompressionMode.Compress, true))
                zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
            // Rewound so the decompressor reads from the start.
            packed.Position = 0;

            using var body = new GZipStream(packed, CompressionMode.Decompress);

            Assert.Equal(new byte[] { 1, 2, 3 }, await body.ReadAllBytesAsync());
        }

        /// <summary>Answers each request with the JSON the reply function gives, or 400 for null.</summary>
        internal sealed class Server : HttpMessageHandler, IHttpClientProvider
        {
            private readonly Func<HttpRequestMessage, string> _reply;

            public Server(Func<HttpRequestMessage, string> reply)
            {
                _reply = reply;
                // The client's handler is this Server, so every request it sends reaches
                // SendAsync.
                Client = new HttpClient(this) { BaseAddress = new Uri(Web) };
            }

            public HttpClient Client { get; }

            /// <summary>
            /// Ignores baseUrl and always returns the one client.
            /// </summary>
            public Task<HttpClient> GetHttpClientAsync(string baseUrl) => Task.FromResult(Client);

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var json = _reply(request);
                // A null reply gives 400 with empty content; any other reply gives 200 with that
                // text.
                return Task.FromResult(new HttpResponseMessage(json == null ? HttpStatusCode.BadRequest : HttpStatusCode.OK) { Content = new StringContent(json ?? "") });
            }
        }
    }
}
