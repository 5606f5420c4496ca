/*
 * Four values 0 to 3; Disabled is 0 and is the fallback when template parsing fails.
 */
namespace Cytefen.Model.Enums
{
    public enum SharingCapabilities
    {
        Disabled,
        ExternalUserSharingOnly,
        ExternalUserAndGuestSharing,
        ExistingExternalUserSharingOnly
    }
}
