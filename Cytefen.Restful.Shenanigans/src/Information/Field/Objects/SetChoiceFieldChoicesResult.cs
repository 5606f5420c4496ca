/*
 * Holds the outcome of SetChoiceFieldChoicesAsync. The parameterless constructor marks success
 * with an empty message, and the exception constructor marks failure and builds a readable
 * message.
 */
using System;

using Cytefen.HttpClients.Exceptions;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;

namespace Cytefen.Restful.Shenanigans.Information.Field.Objects
{
    public class SetChoiceFieldChoicesResult : IFailableResult
    {
        public bool Success { get; }

        public string ErrorMessage { get; }

        public Exception Exception { get; }

        public SetChoiceFieldChoicesResult()
        {
            Success = true;
            ErrorMessage = string.Empty;
            Exception = null;
        }

        public SetChoiceFieldChoicesResult(Exception err)
        {
            Success = false;
            Exception = err;
            // For HTTP errors with a status code, the SharePoint error text parsed from the
            // response body is added after a line break. A null err throws when err.Message is
            // read.
            if (err is HttpRequestExceptionWithCode httpErr)
            {
                var responseMessage = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(httpErr.ResponseBody);
                ErrorMessage = httpErr.Message + Environment.NewLine + responseMessage.Message;
            }
            else
            {
                ErrorMessage = err.Message;
            }
        }
    }
}
