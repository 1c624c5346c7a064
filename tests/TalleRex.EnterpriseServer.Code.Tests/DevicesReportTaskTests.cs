using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class DevicesReportTaskTests
    {
        [Fact]
        public void ACategoryAskedForOnlyByThePmTicketsFeedsTheTicketsButStaysOutOfTheReport()
        {
            var late = new DeviceInfo { ID = 7 };
            var healthy = new DeviceInfo { ID = 8 };
            var filtered = new DevicesStatusFiltered();
            filtered.Devices[DevicesReportParametersTask.ALL_DEVICES] = new List<DeviceInfo> { late, healthy };
            filtered.Devices[DevicesReportParametersTask.NOT_MEETING_SLA] = new List<DeviceInfo> { late };
            filtered.Devices[DevicesReportParametersTask.OFFLINE_DEVICES] = new List<DeviceInfo> { healthy };
            var reportIncludes = new List<DevicesReportParametersTask> { DevicesReportParametersTask.OFFLINE_DEVICES };

            var ticketIncludes = DevicesReportTask.GetTicketIncludes(createPMTicketSlaNotMet: true,
                createPMTicketEndOfServicing: false, createPMTicketWindowsIsNotActivated: false);
            var source = DevicesReportTask.SplitTicketDevices(filtered, reportIncludes, ticketIncludes);

            Assert.Equal(new[] { late }, source.ProblemDevices);
            Assert.Equal(new[] { late, healthy }, source.AllDevices);
            // The SLA list is a report option, so it stays as an empty sheet source; ALL_DEVICES is not one and goes.
            Assert.Empty(filtered.Devices[DevicesReportParametersTask.NOT_MEETING_SLA]);
            Assert.False(filtered.Devices.ContainsKey(DevicesReportParametersTask.ALL_DEVICES));
            Assert.Single(filtered.Devices[DevicesReportParametersTask.OFFLINE_DEVICES]);
        }
    }
}
