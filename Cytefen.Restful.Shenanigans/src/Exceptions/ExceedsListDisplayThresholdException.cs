/*
 * Internal exception with a fixed text that keeps the SharePoint response code and error message
 * in ExceptionInformation for handlers to inspect.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [Serializable]
    class ExceedsListDisplayThresholdException : Exception
    {
        public SharePointResponseCodeAndErrorMessage ExceptionInformation { get; private set; }

        public ExceedsListDisplayThresholdException(SharePointResponseCodeAndErrorMessage exceptionInformation) :
            base("The attempted operation is not allowed because it exceeds the list display threshold.")
        {

            // The setter is private, so within this class the information is fixed once the
            // constructor has run.
            ExceptionInformation = exceptionInformation;
        }
    }
}
