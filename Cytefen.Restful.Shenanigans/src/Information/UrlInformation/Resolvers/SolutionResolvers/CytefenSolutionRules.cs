/*
 * Maps solution name strings to solution types, and holds a location list URL for a solution
 * relation.
 */
using System.Collections.Generic;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers
{
    internal class CytefenSolutionNames
    {
        /// <summary>
        /// Uses the default comparer, so keys are case-sensitive; for example "project" finds no
        /// entry, while "Project" does.
        /// </summary>
        public static readonly Dictionary<string, CytefenSolutionType> Names = new Dictionary<string, CytefenSolutionType>
        {
            { "Project", CytefenSolutionType.Project },
            { "DocumentCenter",  CytefenSolutionType.DocumentCenter },
            { "Contact",  CytefenSolutionType.Contact },
            { "Case",  CytefenSolutionType.Case },
            { "Contract",  CytefenSolutionType.Contract },
            { "Meeting",  CytefenSolutionType.Meeting }
        };
    }

    /// <summary>
    /// Immutable once constructed; the URL is stored exactly as it is passed in.
    /// </summary>
    public class CytefenSolutionRelation
    {
        public string LocationListUrl { get; }

        public CytefenSolutionRelation(string locationListUrl)
        {
            LocationListUrl = locationListUrl;
        }
    }
}
