// Stand-in for Microsoft.Graph 4.x, written from this project's callers: the resource types and
// the error type they read, with Graph's JSON property names.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    public class Entity
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }
    }

    public class Site : Entity
    {
        [JsonPropertyName("webUrl")]
        public string WebUrl { get; set; }
    }

    public class User : Entity
    {
        [JsonPropertyName("mail")]
        public string Mail { get; set; }

        [JsonPropertyName("userPrincipalName")]
        public string UserPrincipalName { get; set; }
    }

    public class Drive : Entity
    {
        [JsonPropertyName("webUrl")]
        public string WebUrl { get; set; }
    }

    public class DriveItem : Entity
    {
        [JsonPropertyName("webUrl")]
        public string WebUrl { get; set; }
    }

    public class Team : Entity
    {
        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }

        [JsonPropertyName("webUrl")]
        public string WebUrl { get; set; }
    }

    internal class CollectionResponse<T>
    {
        [JsonPropertyName("value")]
        public List<T> Value { get; set; }

        [JsonPropertyName("@odata.nextLink")]
        public string NextLink { get; set; }
    }

    public class Error
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }
    }

    internal class ErrorResponse
    {
        [JsonPropertyName("error")]
        public Error Error { get; set; }

        /// <summary>Reads Graph's {"error":{"code","message"}} body; other bodies give the status as code.</summary>
        internal static Error Parse(string content, HttpStatusCode statusCode)
        {
            try
            {
                var error = string.IsNullOrEmpty(content) ? null : JsonSerializer.Deserialize<ErrorResponse>(content)?.Error;
                if (error != null)
                {
                    return error;
                }
            }
            catch (JsonException)
            {
            }

            // The real SDK gives an unreadable error body the code generalException and a fixed
            // unexpected-exception message; this stub gives the status name as the code and the
            // raw body as the message, so a 404 with no body gets the code NotFound.
            return new Error { Code = statusCode.ToString(), Message = content };
        }
    }

    public class ServiceException : Exception
    {
        public ServiceException(Error error, HttpStatusCode statusCode, string rawResponseBody = null)
            : base(error?.Message ?? error?.Code)
        {
            Error = error;
            StatusCode = statusCode;
            RawResponseBody = rawResponseBody;
        }

        public Error Error { get; }

        public HttpStatusCode StatusCode { get; }

        public string RawResponseBody { get; }

        public override string ToString() => $"Status Code: {StatusCode}{Environment.NewLine}Code: {Error?.Code}{Environment.NewLine}Message: {Error?.Message}{Environment.NewLine}{base.ToString()}";
    }
}
