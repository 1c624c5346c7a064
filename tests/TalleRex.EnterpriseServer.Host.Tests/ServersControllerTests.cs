using Moq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Controllers;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>esServersController's domain suspension and geolocation refresh, over a mocked server controller.</summary>
    public class ServersControllerTests
    {
        [Fact]
        public void SuspendDomainDns_IsRecordedAsManual_AndGeolocationRefreshInvertsTheApiCheckFlag()
        {
            var servers = new Mock<IServerController>();
            servers.Setup(s => s.SuspendDomainDns(5, ServiceItemSuspendOrigin.Manual)).Returns(4);
            var controller = new esServersController(servers.Object, null, null);

            Assert.Equal(4, controller.SuspendDomainDns(5));
            controller.CheckAndUpdateIpGeolocationDataFromApi("192.0.2.1", 30, 9, true);

            servers.Verify(s => s.SuspendDomainDns(5, ServiceItemSuspendOrigin.Manual), Times.Once);
            servers.Verify(s => s.GetIpGeolocation("192.0.2.1", false, 30, 9), Times.Once);
        }
    }
}
