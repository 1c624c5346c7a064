using TalleRex.Base.Access;
using Xunit;

namespace TalleRex.Base.Tests
{
    public class AccessTests
    {
        [Fact]
        public void ACatalogPermissionIsStoredUnderItsPageAndLimitedToItsAccountTypes()
        {
            var attr = PeerPerm.HostingAddons.GetAttr();

            Assert.Equal("HostingAddons", attr.Page);
            Assert.True(PeerPerm.HostingAddons.IsAvailableTo(PeerPermContext.Reseller));
            Assert.False(PeerPerm.HostingAddons.IsAvailableTo(PeerPermContext.Customer));
            Assert.True(PeerPerm.Servers.IsAvailableTo(PeerPermContext.MasterPeer));
        }

        [Fact]
        public void APermissionOutsideTheCatalogIsStoredUnderItsNameForEveryAccountType()
        {
            var attr = PeerPerm.ExchangeOnline_TransportRules.GetAttr();

            Assert.Equal("ExchangeOnline_TransportRules", attr.Page);
            Assert.Equal("", attr.Control);
            Assert.True(PeerPerm.ExchangeOnline_TransportRules.IsAvailableTo(PeerPermContext.Customer));
        }
    }
}
