/*
 * Read-only view of a SharePoint user: login name, display title, email and description, each
 * exposed through a getter only.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.User.Information
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal interface ISharePointUserInformation
    {
        string LoginName { [UsedImplicitly] get; }
        [UsedImplicitly]
        string Title { get; }
        [UsedImplicitly] string Email { get; }
        [UsedImplicitly]
        string Description { get; }
    }
}
