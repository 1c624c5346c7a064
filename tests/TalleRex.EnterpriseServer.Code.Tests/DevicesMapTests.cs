using TalleRex.EnterpriseServer.Code.WindowsAgent;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The map of devices' climate readings (WindowsAgentController.GetDevicesOnMapByFilter): heat index and dew point.
    public class DevicesMapTests
    {
        [Fact]
        public void Heat_index_and_dew_point_follow_the_temperature_and_humidity()
        {
            // 32 °C (89.6 °F) at 70 %: the NWS regression gives about 104.7 °F; Magnus gives a dew point of about 25.8 °C.
            Assert.Equal((40.4, 104.7), HeatIndex.ComputeHeatIndex(32, 70));
            Assert.Equal((25.8, 78.5), DewPoint.ComputeDewPoint(32, 70));
            // Below 80 °F the simple form holds: 20 °C at 50 % feels 19.4 °C.
            Assert.Equal(19.4, HeatIndex.ComputeHeatIndex(20, 50).C);
            Assert.Equal((null, null), DewPoint.ComputeDewPoint(20, null));
        }
    }
}
