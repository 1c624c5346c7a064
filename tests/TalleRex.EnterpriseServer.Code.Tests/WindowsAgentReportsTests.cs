using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.MvcWebApi;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Rules of the device report and the Intune profile edits that run before any database or Graph call.
    public class WindowsAgentReportsTests
    {
        [Fact]
        public void DeviceReportWithoutDataIsOneVisibleMessageColumn()
        {
            var manager = new DevicesReportManager(new List<DeviceReportBase>(), null, null);

            var column = Assert.Single(manager.GenerateReportExcelData());

            Assert.Equal("Device reports data not available", column.Name);
            // A zero width would hide the column in the workbook (the generator writes CustomWidth).
            Assert.True(column.Width > 0);
        }

        [Fact]
        public void ProfileEditRequestsNamingNothingOrTooMuchAreRefusedAsCallerErrors()
        {
            var none = Assert.Throws<ArgumentException>(() => IntuneProfileSettingEdits.EnsureSomething(null, false));
            Assert.Equal(400, CallerFacingError.StatusOf(none));

            // Another change (a new name) lets an empty list through.
            IntuneProfileSettingEdits.EnsureSomething(null, true);
        }

        [Fact]
        public async global::System.Threading.Tasks.Task HubRedirectIsFollowedByLaterClients()
        {
            var consumer = new IoTHubEventHubConsumer("hub-wa-test.azure-devices.net", "service", "a2V5", null);
            Assert.False(consumer.HasCachedNamespace);
            Assert.Equal(new[] { "0", "1", "2", "3" }, consumer.GetFallbackPartitionIds());

            var redirect = new InvalidOperationException("Link redirected",
                new Exception("amqp:link:redirect: amqps://ihsuprodamres01dednamespace.servicebus.windows.net:5671/iothub-ehub-hub-wa-12-abc/$management"));
            Assert.True(IoTHubEventHubConsumer.IsRedirectException(redirect));
            Assert.Equal("ihsuprodamres01dednamespace.servicebus.windows.net", consumer.TryCacheRedirect(redirect));

            Assert.True(consumer.HasCachedNamespace);
            await using var client = consumer.CreateClient();
            Assert.Equal("ihsuprodamres01dednamespace.servicebus.windows.net", client.FullyQualifiedNamespace);
            Assert.Equal("iothub-ehub-hub-wa-12-abc", client.EventHubName);
        }
    }
}
