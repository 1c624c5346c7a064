using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.Code.Helpers;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The device screens' external address filter (DevicesHelper filters and counts devices by the address that
    /// DeviceInfoHelper reads from the agent's reported info): the IPv4 filter never takes an IPv6 address.
    /// </summary>
    public class DevicesJobTests
    {
        private static DeviceInfoHelper Device(string externalIp, string externalIpV6) =>
            new DeviceInfoHelper("{\"SystemInfo\":{\"Ip\":{\"InternalIp\":\"10.0.0.5\",\"ExternalIp\":\"" + externalIp + "\",\"ExternalIpV6\":\"" + externalIpV6 + "\"}}}");

        [Fact]
        public void ExternalAddressFilter_ReadsEachVersionApart_AndRejectsAnIPv6AddressAsTheIPv4One()
        {
            var device = Device("203.0.113.7", "2001:db8::7");
            Assert.Equal("203.0.113.7", device.GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddress));
            Assert.Equal("2001:db8::7", device.GetExternalIpAddress(DevicePropertyFilter.PublicIpAddress));

            var v6Only = Device("2001:db8::9", "2001:db8::9");
            Assert.Null(v6Only.GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddress));
            Assert.Null(new DeviceInfoHelper("").GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddress));
        }
    }
}
