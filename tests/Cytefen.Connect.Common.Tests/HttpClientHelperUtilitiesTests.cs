/*
 * Tests the static builders of HttpRequestMessage objects. Each builder sets its HTTP method, asks
 * for JSON, sends the customer id as X-CUSTID, copies extra headers onto the request and puts a
 * JSON body in the content. Bad input makes a builder return null instead of throwing, while
 * SendRequest with a null request throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Cytefen.Connect.Common.Tests
{
    public class HttpClientHelperUtilitiesTests
    {
        [Fact]
        public async Task PostCarriesJsonBodyAcceptCustomerAndExtraHeaders()
        {
            // 42 is the customer id, and the dictionary adds extra request headers.
            var request = HttpClientHelperUtilities.PostHttpRequestMessageObject("https://api.example/api/x", 42, "{\"a\":1}",
                new Dictionary<string, string> { { "X-CONTACTS", "c1" } });

            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("application/json", request.Headers.Accept.Single().MediaType);
            Assert.Equal("42", request.Headers.GetValues("X-CUSTID").Single());
            Assert.Equal("c1", request.Headers.GetValues("X-CONTACTS").Single());
            // The JSON media type is set on the body's content headers, apart from the request's
            // Accept header.
            Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"a\":1}", await request.Content.ReadAsStringAsync());
        }

        [Fact]
        public void GetWithoutCustomerSendsNoCustomerHeader()
        {
            // Built from the URL alone, so the request has no X-CUSTID header and no body.
            var request = HttpClientHelperUtilities.GetHttpRequestMessageObject("https://api.example/api/x");

            Assert.Equal(HttpMethod.Get, request.Method);
            Assert.False(request.Headers.Contains("X-CUSTID"));
            Assert.Null(request.Content);
        }

        [Fact]
        public void PutAndDeleteUseTheirMethodsWithBody()
        {
            Assert.Equal(HttpMethod.Put, HttpClientHelperUtilities.PutHttpRequestMessageObject("https://api.example/x", 1, "{}").Method);
            var delete = HttpClientHelperUtilities.DeleteHttpRequestMessageObject("https://api.example/x", 1, "[1]");
            Assert.Equal(HttpMethod.Delete, delete.Method);
            // A DELETE built here also carries its body.
            Assert.NotNull(delete.Content);
        }

        [Fact]
        public void FaultyRequestGivesNull()
        {
            // A content header on the request and a null body are both rejected: the builder answers null.
            Assert.Null(HttpClientHelperUtilities.GetHttpRequestMessageObject("https://api.example/x", 0,
                new Dictionary<string, string> { { "Content-Type", "text/plain" } }));
            Assert.Null(HttpClientHelperUtilities.PostHttpRequestMessageObject("https://api.example/x", 0, null));
        }

        [Fact]
        public async Task SendingANullRequestThrows()
        {
            // xUnit's ThrowsAsync<Exception> passes only for exactly System.Exception, not a
            // subclass, so the failure is expected to surface as a plain Exception.
            await Assert.ThrowsAsync<System.Exception>(() => HttpClientHelperUtilities.SendRequest(null, new HttpClient()));
        }
    }
}
