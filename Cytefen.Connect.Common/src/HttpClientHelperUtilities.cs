/*
 * Builds HttpRequestMessage objects for GET, POST, PUT and DELETE calls and sends them through an
 * HttpClient supplied by the caller. Each builder creates the message and runs AddHeaders, which
 * sets Accept: application/json, an optional X-CUSTID header and any extra headers. The POST, PUT
 * and DELETE builders then attach the request string as UTF-8 JSON content. Builders catch any
 * exception, log it and return null, and SendRequest throws if it is handed that null, so a failed
 * build surfaces at send time. SendRequest itself logs a failed send and returns null, so callers
 * must null-check the response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.LoggerHelp;

namespace Cytefen.Connect.Common
{
    public static class HttpClientHelperUtilities
    {
        private static LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// GET carries no body. customerId 0, the default, skips the X-CUSTID header. An invalid
        /// URL or header makes this return null rather than throw.
        /// </summary>
        public static  HttpRequestMessage GetHttpRequestMessageObject(string requestUrl, int customerId = 0, Dictionary<string, string> headers = null)
        {
            _logger.LogInformation("[HttpClientHelperUtilities][GetHttpRequestMessageObject] entered in method {File}",_logger.GetCallingMemberDetailsWithFilePath());
            HttpRequestMessage request;
            try
            {
                _logger.LogVerbose("[HttpClientHelperUtilities][GetHttpRequestMessageObject] creating the request object for url {Url}", requestUrl);
                request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
                AddHeaders(customerId, headers, request);
                return request;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}",_logger.GetCallingMemberDetailsWithFilePath());
            }
            // Reached only after a caught exception; the success path returns inside the try.
            _logger.LogInformation("[HttpClientHelperUtilities][GetAsync] method exited {File}",_logger.GetCallingMemberDetailsWithFilePath());
            return null;
        }

        /// <summary>
        /// A null requestData makes StringContent throw, and the catch turns that into a null
        /// return.
        /// </summary>
        public static HttpRequestMessage PostHttpRequestMessageObject(string requestUrl, int customerId, string requestData, Dictionary<string, string> headers = null)
        {
            _logger.LogInformation("[HttpClientHelperUtilities][PostHttpRequestMessageObject] entered in method {File}", _logger.GetCallingMemberDetailsWithFilePath());
            HttpRequestMessage request;
            try
            {
                _logger.LogVerbose("[HttpClientHelperUtilities][PostHttpRequestMessageObject] creating the request object for url {Url}", requestUrl);
                request = new HttpRequestMessage(HttpMethod.Post, requestUrl);

                AddHeaders(customerId, headers, request);
                _logger.LogVerbose("[HttpClientHelperUtilities][PostHttpRequestMessageObject] Adding Body Content");
                // Content is set after the headers because AddHeaders writes only request headers;
                // content headers such as Content-Type come from StringContent.
                request.Content = new StringContent(requestData, Encoding.UTF8, "application/json");
                return request;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[HttpClientHelperUtilities][PostHttpRequestMessageObject] method exited {File}", _logger.GetCallingMemberDetailsWithFilePath());
            return null;

        }
        /// <summary>
        /// Same steps as the POST builder, with the PUT verb.
        /// </summary>
        public static HttpRequestMessage PutHttpRequestMessageObject(string requestUrl, int customerId, string requestData, Dictionary<string, string> headers = null)
        {
            _logger.LogInformation("[HttpClientHelperUtilities][PutHttpRequestMessageObject] entered in method {File}", _logger.GetCallingMemberDetailsWithFilePath());
            HttpRequestMessage request;
            try
            {
                _logger.LogVerbose("[HttpClientHelperUtilities][PutHttpRequestMessageObject] creating the request object for url {Url}", requestUrl);
                request = new HttpRequestMessage(HttpMethod.Put, requestUrl);

                AddHeaders(customerId, headers, request);
                _logger.LogVerbose("[HttpClientHelperUtilities][PutHttpRequestMessageObject] Adding Body Content");
                request.Content = new StringContent(requestData, Encoding.UTF8, "application/json");
                return request;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[HttpClientHelperUtilities][PutHttpRequestMessageObject] method exited {File}", _logger.GetCallingMemberDetailsWithFilePath());
            return null;

        }
        /// <summary>
        /// Unlike GET, DELETE also attaches requestData as a JSON body, so requestData must not be
        /// null here either.
        /// </summary>
        public static HttpRequestMessage DeleteHttpRequestMessageObject(string requestUrl, int customerId, string requestData, Dictionary<string, string> headers = null)
        {
            _logger.LogInformation("[HttpClientHelperUtilities][DeleteHttpRequestMessageObject] entered in method {File}", _logger.GetCallingMemberDetailsWithFilePath());
            HttpRequestMessage request;
            try
            {
                _logger.LogVerbose("[HttpClientHelperUtilities][DeleteHttpRequestMessageObject] creating the request object for url {Url}", requestUrl);
                request = new HttpRequestMessage(HttpMethod.Delete, requestUrl);

                AddHeaders(customerId, headers, request);
                _logger.LogVerbose("[HttpClientHelperUtilities][DeleteHttpRequestMessageObject] Adding Body Content");
                request.Content = new StringContent(requestData, Encoding.UTF8, "application/json");
                return request;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[HttpClientHelperUtilities][DeleteHttpRequestMessageObject] method exited {File}", _logger.GetCallingMemberDetailsWithFilePath());
            return null;

        }

        /// <summary>
        /// Null arguments throw at once. A failure inside SendAsync, such as a network error or
        /// timeout, is logged and yields a null response. HttpClient sends a given
        /// HttpRequestMessage only once, so build a new one for each call.
        /// </summary>
        public static async Task<HttpResponseMessage> SendRequest(HttpRequestMessage requestMessage, HttpClient client)
        {

            _logger.LogInformation("[HttpClientHelperUtilities][SendRequest] entered in method {File}", _logger.GetCallingMemberDetailsWithFilePath());
            HttpResponseMessage response = null;
            if(requestMessage == null)
            {
                _logger.LogError("[HttpClientHelperUtilities][SendRequest] Request message is null {File}", _logger.GetCallingMemberDetailsWithFilePath());
                throw new Exception("HttpRequestMessage is null");
            }
            if(client == null)
            {
                _logger.LogError("[HttpClientHelperUtilities][SendRequest] http client is null {File}", _logger.GetCallingMemberDetailsWithFilePath());
                throw new Exception("HttpClient is null");
            }
            try
            {
               
                _logger.LogVerbose("[HttpClientHelperUtilities][SendRequest] sending http request {Url}-----method {Method Type}", requestMessage.RequestUri, requestMessage.Method.ToString());
                 // Status is not checked here, so a 4xx or 5xx reply comes back as a normal
                 // response.
                 response = await client.SendAsync(requestMessage);


            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in getting response {Response}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[HttpClientHelperUtilities][SendRequest] method exited {File}",_logger.GetCallingMemberDetailsWithFilePath());
            return response;
        }

        #region PrivateMethods
        /// <summary>
        /// Headers go through request.Headers.Add, which checks names and values. A content header
        /// name such as Content-Type, or a malformed value, throws here, and the calling builder
        /// then returns null.
        /// </summary>
        private static void AddHeaders(int customerId, Dictionary<string, string> headers, HttpRequestMessage request)
        {
            _logger.LogInformation("[HttpClientHelperUtilities][AddHeaders] entered in method {File}", _logger.GetCallingMemberDetailsWithFilePath());
          
            // Accept is set first, so a caller-supplied Accept entry adds a further value instead
            // of replacing this one.
            request.Headers.Add("Accept", "application/json");
            if (customerId > 0)
            {
                // Sent only for positive ids; zero or negative means no customer header.
                request.Headers.Add("X-CUSTID",customerId.ToString());
            }
            if (headers!=null)
            {
                _logger.LogVerbose("[HttpClientHelperUtilities][AddHeaders] headers are available in parameter.");
                foreach (KeyValuePair<string,string> kvp in headers)
                {
                    request.Headers.Add(kvp.Key, kvp.Value);
                }
            }
            
            _logger.LogInformation("[HttpClientHelperUtilities][AddHeaders] method exited {File}", _logger.GetCallingMemberDetailsWithFilePath());
        }

        #endregion
    }
}
