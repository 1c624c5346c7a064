using Moq;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The access levels the controllers' Access attributes name, through SecurityContext.HasPeerPerm, which
    /// compares the level a peer role stores for the permission's page with >= the required one.
    /// </summary>
    public class RoleAccessTypeTests
    {
        private static bool Allows(RoleAccessType stored, RoleAccessType required)
        {
            var data = new Mock<IDataProvider>();
            data.Setup(d => d.GetPeerRoleAccess(7, nameof(PeerPerm.MySettings), "")).Returns((int)stored);
            var context = new SecurityContext(null, data.Object, null, null, null, null);
            var peer = new UserInfo { UserId = 40, PeerRoleId = 7, RoleId = (int)UserRole.User };
            return context.HasPeerPerm(peer, PeerPerm.MySettings, required);
        }

        [Fact]
        public void NamesOfALevelActAsThatLevelAndTheOthersPassNoStoredLevel()
        {
            // Read, Write, Insert and Remove say View, Edit, Add and Delete.
            Assert.True(Allows(RoleAccessType.View, RoleAccessType.Read));
            Assert.False(Allows(RoleAccessType.View, RoleAccessType.Write));
            Assert.True(Allows(RoleAccessType.Edit, RoleAccessType.Update));
            Assert.False(Allows(RoleAccessType.Edit, RoleAccessType.Insert));
            Assert.True(Allows(RoleAccessType.Delete, RoleAccessType.Remove));

            // A name that says no level is refused even to the highest stored one.
            Assert.False(Allows(RoleAccessType.Delete, RoleAccessType.Full));
            Assert.False(Allows(RoleAccessType.Delete, RoleAccessType.ITAdminPeer));
        }
    }
}
