/*
 * Converts between RoleType and RoleTypeSharingInformationApi in both directions. The mapping
 * groups several roles together, so a round trip can change the value. Contributor goes to Edit
 * and comes back as Editor, and WebDesigner goes to Owner and comes back as Administrator.
 */
using Cytefen.Model.Enums;

namespace Cytefen.Model.Tools
{
    public static class RoleTypeTranslator
    {
        public static RoleType ToRoleType(RoleTypeSharingInformationApi roleTypeFromSharingApi)
        {
            switch (roleTypeFromSharingApi)
            {
                case RoleTypeSharingInformationApi.View:
                    return RoleType.Reader;
                case RoleTypeSharingInformationApi.Edit:
                    return RoleType.Editor;
                case RoleTypeSharingInformationApi.Owner:
                    return RoleType.Administrator;
                // Any other input, None included, maps to RoleType.None.
                default:
                    return RoleType.None;
            }
        }
        
        /// <summary>
        /// Several roles share each sharing value. Contributor, Editor and Reviewer all give Edit.
        /// WebDesigner, Administrator and System all give Owner.
        /// </summary>
        public static RoleTypeSharingInformationApi ToRoleTypeSharingInformationApi(RoleType roleType)
        {
            switch (roleType)
            {
                case RoleType.Reader:
                    return RoleTypeSharingInformationApi.View;
                case RoleType.Contributor:
                    return RoleTypeSharingInformationApi.Edit;
                case RoleType.Editor:
                    return RoleTypeSharingInformationApi.Edit;
                case RoleType.Reviewer:
                    return RoleTypeSharingInformationApi.Edit;
                case RoleType.WebDesigner:
                    return RoleTypeSharingInformationApi.Owner;
                case RoleType.Administrator:
                    return RoleTypeSharingInformationApi.Owner;
                case RoleType.System:
                    return RoleTypeSharingInformationApi.Owner;
                // Roles not listed above, None included, give None.
                default:
                    return RoleTypeSharingInformationApi.None;
            }
        }
    }
}
