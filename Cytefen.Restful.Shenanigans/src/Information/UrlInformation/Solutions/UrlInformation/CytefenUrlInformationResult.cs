/*
 * Wraps the outcome of resolving a URL: either the resolved information with its solution, or the
 * exception that stopped resolution.
 */
using System;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation
{
    public class CytefenUrlInformationResult : ICytefenUrlInformationResult
    {
        [CanBeNull]
        public Exception Exception { get; }

        [CanBeNull]
        public ICytefenUrlInformation? UrlInformation { get; }

        [CanBeNull]
        public ICytefenSolution? SolutionInformation { get; }

        public bool ResolveResult { get; }

        public string UrlToResolve { get; }

        public CytefenUrlInformationResult(string urlToResolve, CytefenSolution? solutionInformation, CytefenUrlInformation urlInformation)
        {
            this.UrlToResolve = urlToResolve;
            this.UrlInformation = urlInformation;
            this.SolutionInformation = solutionInformation;
            // True exactly when information was passed; Exception stays null on this path.
            this.ResolveResult = this.UrlInformation != null;
        }

        /// <summary>
        /// Failure path: ResolveResult stays false, and UrlInformation and SolutionInformation stay
        /// null.
        /// </summary>
        public CytefenUrlInformationResult(string urlToResolve, Exception exception)
        {
            this.UrlToResolve = urlToResolve;
            this.Exception = exception;
        }
    }
}
