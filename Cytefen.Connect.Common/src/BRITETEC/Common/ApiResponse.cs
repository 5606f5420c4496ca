/*
 * Holds an HTTP status code, a status message and an untyped data payload together.
 */
using System;
using System.Net;

namespace BRITETEC.Common
{
    public class ApiResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public Object Data { get; set; }

    }
}
