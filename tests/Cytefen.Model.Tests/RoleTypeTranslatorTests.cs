/*
 * Pins the mapping between SharePoint sharing roles and RoleType in both directions. The way back
 * loses detail: several RoleType values fold into one sharing role. A round trip therefore turns
 * Contributor or Reviewer into Editor, and WebDesigner or System into Administrator.
 */
using Cytefen.Model.Enums;
using Cytefen.Model.Tools;
using Xunit;

namespace Cytefen.Model.Tests
{
    public class RoleTypeTranslatorTests
    {
        [Theory]
        [InlineData(RoleTypeSharingInformationApi.View, RoleType.Reader)]
        [InlineData(RoleTypeSharingInformationApi.Edit, RoleType.Editor)]
        [InlineData(RoleTypeSharingInformationApi.Owner, RoleType.Administrator)]
        [InlineData(RoleTypeSharingInformationApi.None, RoleType.None)]
        public void SharingRoleBecomesRoleType(RoleTypeSharingInformationApi sharing, RoleType expected)
        {
            Assert.Equal(expected, RoleTypeTranslator.ToRoleType(sharing));
        }

        [Theory]
        [InlineData(RoleType.Reader, RoleTypeSharingInformationApi.View)]
        [InlineData(RoleType.Contributor, RoleTypeSharingInformationApi.Edit)]
        [InlineData(RoleType.Reviewer, RoleTypeSharingInformationApi.Edit)]
        [InlineData(RoleType.WebDesigner, RoleTypeSharingInformationApi.Owner)]
        [InlineData(RoleType.System, RoleTypeSharingInformationApi.Owner)]
        [InlineData(RoleType.None, RoleTypeSharingInformationApi.None)]
        public void RoleTypeFoldsIntoSharingRole(RoleType role, RoleTypeSharingInformationApi expected)
        {
            Assert.Equal(expected, RoleTypeTranslator.ToRoleTypeSharingInformationApi(role));
        }
    }
}
