using System.Linq;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The UserRoles rules after their setting kinds were mapped onto TalleRex.EnterpriseServer.Base's UserRoleSettingKind; no database runs here.
    public class UserRoleKindMappingTests
    {
        [Fact]
        public void SharedFoldersPermissionValueNeedsItsOwnTwoPermissions()
        {
            var perms = UserRolesShared.RequiredPermissions(
                new Requirement { Kind = UserRoleSettingKind.Value, Field = "SharedFoldersPermission" }, false);

            Assert.Equal(new[] { (PeerPerm)228, (PeerPerm)58 }, perms.Select(p => p.Peer).ToArray());
        }

        [Fact]
        public void FlagAndValueKeysKeepTheirTargetWhileGroupKeysAreTrimmedAndLowered()
        {
            Assert.Equal("Flag|IsVip", UserRoleRequirements.MakeKey(UserRoleSettingKind.Flag, "IsVip"));
            Assert.Equal("Value|MailboxType", UserRoleRequirements.MakeKey(UserRoleSettingKind.Value, "MailboxType"));
            Assert.Equal("SecurityGroup|sales", UserRoleRequirements.MakeKey(UserRoleSettingKind.SecurityGroup, " Sales "));
        }

        [Fact]
        public void GridStatusRankListsIssuesFirstAndUnknownLast()
        {
            Assert.True(UserRolesGridFilter.Rank("Issues") < UserRolesGridFilter.Rank("CouldNotVerify"));
            Assert.True(UserRolesGridFilter.Rank("NotChecked") < UserRolesGridFilter.Rank("UpToDate"));
            Assert.Equal(4, UserRolesGridFilter.Rank(null));
        }
    }
}
