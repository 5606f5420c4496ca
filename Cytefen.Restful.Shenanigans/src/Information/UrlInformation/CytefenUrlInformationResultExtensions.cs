using System;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation
{
    /// <summary>Information describing a Module.UrlInformation instance retriever</summary>
    public static class CytefenUrlInformationResultExtensions
    {
        /// <summary>Determines whether the source url of the specified url information result originates from within the webs specific Solution/Module web</summary>
        [ContractAnnotation("cytefenUrlInformationResult:null => halt")]
        public static bool IsUrlInsideModuleWeb([NotNull] this ICytefenUrlInformationResult cytefenUrlInformationResult)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(cytefenUrlInformationResult, nameof(cytefenUrlInformationResult));
            // Only a successfully resolved result may be compared. A failed resolve throws before
            // SolutionInformation is read.
            CommunityToolkit.Diagnostics.Guard.IsTrue(cytefenUrlInformationResult.ResolveResult, nameof(cytefenUrlInformationResult.ResolveResult));

            var sourceUrl = cytefenUrlInformationResult.UrlInformation.WebUrl;
            var solutionWebUrl = cytefenUrlInformationResult.SolutionInformation.WebUrl;

            // Equality is decided by UrlTools.AreEqual, not plain string comparison.
            return UrlTools.AreEqual(sourceUrl, solutionWebUrl);
        }

        /// <summary>Validates the url information result by ensuring the resolve result is successful. If the resolve result was unsuccessful an exception will be thrown</summary>
        [ContractAnnotation("urlInformationResult:null => halt")]
        public static void ValidateUrlInfoResult([NotNull] this ICytefenUrlInformationResult urlInformationResult)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(urlInformationResult, nameof(urlInformationResult));

            // A stored resolve exception is rethrown as is. Only when none exists does a generic
            // not-resolved exception take its place.
            if (!urlInformationResult.ResolveResult)
            {
                if (urlInformationResult.Exception != null)
                {
                    throw urlInformationResult.Exception;
                }

                throw new UrlInformationDidNotResolveSuccessfullyException();
            }
        }

        /// <summary>Validates the url information result SolutionType by ensuring the type matches the expected. If the expectation isn't met an exception will be thrown.</summary>
        [ContractAnnotation("urlInformationResult:null => halt")]
        public static void ValidateUrlInfoResultSolutionType([NotNull] this ICytefenUrlInformationResult urlInformationResult, CytefenSolutionType expectedSolutionType)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(urlInformationResult, nameof(urlInformationResult));

            // This check does not look at ResolveResult. Call ValidateUrlInfoResult first, or use
            // the combined method below.
            CytefenSolutionType actualSolutionType = urlInformationResult.SolutionInformation.SolutionType;
            if (urlInformationResult.SolutionInformation.SolutionType != expectedSolutionType)
            {
                throw new UnexpectedCytefenModuleException(expectedSolutionType, actualSolutionType);
            }
        }

        /// <summary>
        /// Validates the url information result by ensuring the resolve result is successful and ensures the url information result SolutionType by ensuring the type matches the expected.
        /// If any of the validation tasks isn't met an exception will be thrown.
        /// </summary>
        [ContractAnnotation("urlInformationResult:null => halt")]
        public static void ValidateUrlInfoResultAndValidateSolutionType([NotNull] this ICytefenUrlInformationResult urlInformationResult, CytefenSolutionType expectedSolutionType)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(urlInformationResult, nameof(urlInformationResult));

            // Resolution is checked before the solution type, so a failed resolve is never
            // reported as a wrong module type.
            if (!urlInformationResult.ResolveResult)
            {
                if (urlInformationResult.Exception != null)
                {
                    throw urlInformationResult.Exception;
                }

                throw new UrlInformationDidNotResolveSuccessfullyException();
            }

            CytefenSolutionType actualSolutionType = urlInformationResult.SolutionInformation.SolutionType;
            if (urlInformationResult.SolutionInformation.SolutionType != expectedSolutionType)
            {
                throw new UnexpectedCytefenModuleException(expectedSolutionType, actualSolutionType);
            }
        }
    }

    /// <summary>
    /// Exception thrown when the Solution type wasn't what was expexted
    /// </summary>
    public class UnexpectedCytefenModuleException : Exception
    {
        /// <summary>Gets the expected solution type</summary>
        public CytefenSolutionType Expected { get; }

        /// <summary>Gets the actual solution type</summary>
        public CytefenSolutionType Actual { get; }

        public UnexpectedCytefenModuleException()
            : base("Solution Type was not of expected type.")
        {
        }

        public UnexpectedCytefenModuleException(CytefenSolutionType expected, CytefenSolutionType actual)
            : base($"Solution Type was not of expected type. Expected: {expected}, actual: {actual}.")
        {
            Expected = expected;
            Actual = actual;
        }
    }

    /// <summary>Indicates that the url information didn't resolve successfully</summary>
    public class UrlInformationDidNotResolveSuccessfullyException : Exception
    {
        public UrlInformationDidNotResolveSuccessfullyException()
        {
        }
    }
}
