using TalleRex.Providers.WinAgent.Infos;
using Xunit;

namespace TalleRex.Providers.Tests
{
    public class DeviceInfoTests
    {
        [Fact]
        public void ToStringWritesTheDeviceAsJsonWithItsPublicFields()
        {
            var disk = new DeviceInfo_DiskLogical { DeviceID = "C:", SizeGB = 120 };
            disk.TimeTaken_Seconds = 1.5;

            string json = disk.ToString();

            Assert.Contains("\"DeviceID\":\"C:\"", json);
            Assert.Contains("\"SizeGB\":120", json);
            Assert.Contains("\"TimeTaken_Seconds\":1.5", json);
            Assert.Equal(string.Empty, disk.ToString(null));
        }
    }
}
