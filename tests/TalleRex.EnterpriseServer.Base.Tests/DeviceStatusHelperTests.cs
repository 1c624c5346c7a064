using System;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.Providers.WinAgent;
using Xunit;
using DeviceSettings = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings;

namespace TalleRex.EnterpriseServer.Base.Tests
{
    /// <summary>
    /// The device health checks the device list and reports rest on, read from an agent's
    /// inventory JSON.
    /// </summary>
    public class DeviceStatusHelperTests
    {
        private static DeviceStatusHelper Device(string systemInfo)
        {
            return new DeviceStatusHelper("{\"SystemInfo\":{" + systemInfo + "}}");
        }

        [Fact]
        public void AFirewallIsOptimalOnlyWhenEveryReportedProfileIsOn()
        {
            // No domain profile reported: home/work and public are enough.
            Assert.False(Device("\"Firewall\":{\"IsHomeOrWorkNetworksEnabled\":true,\"IsPublicNetworksEnabled\":true}").FirewallNotOptimal());
            // A null domain flag is dropped from the inventory and counts as not reported.
            Assert.False(Device("\"Firewall\":{\"IsDomainNetworksEnabled\":null,\"IsHomeOrWorkNetworksEnabled\":true,\"IsPublicNetworksEnabled\":true}").FirewallNotOptimal());
            // A reported domain profile that is off is a problem.
            Assert.True(Device("\"Firewall\":{\"IsDomainNetworksEnabled\":false,\"IsHomeOrWorkNetworksEnabled\":true,\"IsPublicNetworksEnabled\":true}").FirewallNotOptimal());
            Assert.True(Device("\"Firewall\":{\"IsHomeOrWorkNetworksEnabled\":true,\"IsPublicNetworksEnabled\":false}").FirewallNotOptimal());
        }

        [Fact]
        public void AnAgentIsOutOfDateByVersionNumberNotByText()
        {
            var device = Device("\"Software\":{\"Apps\":[{\"Name\":\"Other\",\"Version\":\"9.9\"},{\"Name\":\"TalleRex Desktop Agent\",\"Version\":\"1.2.3\"}]}");

            Assert.True(device.AgentsNotUpToDateWithLastVersion("1.2.10"));
            Assert.False(device.AgentsNotUpToDateWithLastVersion("1.2.3"));
            Assert.False(Device("\"Software\":{\"Apps\":[{\"Name\":\"Other\",\"Version\":\"1.0\"}]}").AgentsNotUpToDateWithLastVersion("2.0"));
        }

        [Fact]
        public void WithoutInventoryTheSecurityChecksReportAProblemAndTheOthersNothing()
        {
            foreach (var device in new[] { new DeviceStatusHelper(""), new DeviceStatusHelper("not json"), new DeviceStatusHelper("{\"Other\":1}") })
            {
                Assert.True(device.AntiVirusNotOptimal());
                Assert.True(device.FirewallNotOptimal());
                Assert.False(device.MissingUpdates());
                Assert.False(device.AnyUnsignedDrivers());
                Assert.False(device.LowDriveSpace(new OrganizationDeviceSettings { LowSpaceAlert = 5 }, null));
                Assert.False(device.AgentsNotUpToDateWithLastVersion("1.0"));
            }
        }

        [Fact]
        public void LowDiskSpaceCountsOnlyLargeLocalDisksBelowTheAlertThatAreNotExcluded()
        {
            var device = Device("\"DisksLogical\":{\"Disks\":["
                + "{\"Caption\":\"C:\",\"SizeGB\":100,\"FreeSpaceGB\":3,\"DriveType\":\"Local Disk\"},"
                + "{\"Caption\":\"E:\",\"SizeGB\":10,\"FreeSpaceGB\":1,\"DriveType\":\"Local Disk\"}]}");
            var org = new OrganizationDeviceSettings { LowSpaceAlert = 5 };

            Assert.True(device.LowDriveSpace(org, new DeviceSettings()));
            Assert.False(device.LowDriveSpace(org, new DeviceSettings { ExcludedLowSpaceDrives = new[] { 'C' } }));
            Assert.False(device.LowDriveSpace(new OrganizationDeviceSettings { LowSpaceAlert = 3 }, new DeviceSettings()));
        }

        [Fact]
        public void ADeviceIsOnlineForTenMinutesAfterItsLastReportThenOfflineThenOrphaned()
        {
            var helper = new DeviceStatusHelper();
            var org = new OrganizationDeviceSettings { NumberOfDaysBeforeOrphaned = 7 };

            Assert.True(helper.OnlineStatus(org, DateTime.Now.AddMinutes(-9)));
            Assert.False(helper.OnlineStatus(org, DateTime.Now.AddMinutes(-11)));
            Assert.Null(helper.OnlineStatus(org, DateTime.Now.AddDays(-8)));
        }
    }
}
