/*
 * Carries a SharePoint form digest value, never null, and its timeout in seconds.
 */
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    public interface IRequestDigestInformation
    {
        int FormDigestTimeoutSeconds { get; }

        [NotNull] string FormDigestValue { get; }
    }
}
