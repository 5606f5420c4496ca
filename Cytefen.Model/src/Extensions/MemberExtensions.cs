/*
 * Extension that derives a member's principal type name from its integer code.
 */
using Cytefen.Model.SharePoint;
using Cytefen.Model.Enums;

namespace Cytefen.Model.Extensions
{
    public static class MemberExtensions
    {
        public static void SetPrincipalTypeBasedOnPrincipalTypeAsInt(this Member member)
        {
            // Negative codes leave PrincipalType unchanged; otherwise the flags enum's name is
            // stored, e.g. 0 gives None, 1 gives User, 5 gives User, SecurityGroup and 15 gives
            // All.
            if (member.PrincipalTypeAsInt >= 0) member.PrincipalType = $"{(PrincipalType) member.PrincipalTypeAsInt}";
        }
    }
}
