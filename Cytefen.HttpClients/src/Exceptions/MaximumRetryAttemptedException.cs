/*
 * Builds an exception for an exceeded retry limit, wrapping an exception derived from the last
 * response so that response's details travel as the inner exception.
 */
using System;
using System.Net.Http;
using JetBrains.Annotations;
using CommunityToolkit.Diagnostics;
using System.Threading.Tasks;

namespace Cytefen.HttpClients.Exceptions
{
    public class MaximumRetryAttemptedException : Exception
    {
        [NotNull, ItemNotNull, Pure]
        public static async Task<MaximumRetryAttemptedException> CreateMaximumRetryAttemptedExceptionAsync([NotNull] HttpResponseMessage lastResponseMessage)
        {
            // A null response faults the returned task with ArgumentNullException.
            Guard.IsNotNull(lastResponseMessage, nameof(lastResponseMessage));

            HttpRequestExceptionWithCode httpRequestExceptionWithCode = await lastResponseMessage.CreateHttpRequestExceptionWithCodeAsync()
                .ConfigureAwait(false);

            // If no request message is attached to the response, the URI part of the message is
            // left blank.
            return new MaximumRetryAttemptedException($"Exceeded retry limit for: {lastResponseMessage.RequestMessage?.RequestUri}",
                httpRequestExceptionWithCode);
        }

        public MaximumRetryAttemptedException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
