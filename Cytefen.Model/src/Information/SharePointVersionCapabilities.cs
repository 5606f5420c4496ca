using System;
using JetBrains.Annotations;

namespace Cytefen.Model.Information
{
    /// <summary>
    /// Version numbers are of the format: [Major.Minor.Build.Revision]
    /// </summary>
    [PublicAPI]
    public static class SharePointVersionCapabilities
    {
        /// <summary>
        /// Below version 16.0.8000 this is based on the display name, e.g. a view called: My View would have a presentation url of: "MyView"
        /// https://github.com/SubPointSolutions/spmeta2/issues/1051
        /// </summary>
        public static Version MinimumVersionForResourcePaths { get; } = new Version(16, 0, 8000);
        /// <summary>
        /// Built with three parts, so Revision is -1. A four-part 16.0.4756.x therefore compares as
        /// greater than or equal to this threshold.
        /// </summary>
        public static Version MinimumVersionForGetByUrl { get; } = new Version(16, 0, 4756);
    }
}
