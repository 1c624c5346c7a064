using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
    /// <summary>
    /// The device report in the form WindowsAgentController.SoftwareReportsAndWinAgentSettings (devices without a location) asks for it: with the
    /// locations (grouped by location), the drive columns, no TPM hiding. The report reads antivirus and
    /// antispyware as WindowsAgentService.GetDevicesReport does; it has no other mode to choose.
    /// </summary>
    public static class WindowsAgentServiceReportExtensions
    {
        public static IEnumerable<DeviceReportBase> GetDevicesReport(this IWindowsAgentService service, DeviceInfo[] devices,
            HashSet<int> devicesWithBitLockerKeys, bool checkAntispywareOnlyWhenAntiviriusNotFound, bool forExcel, bool returnLocations)
            => service.GetDevicesReport(devices, devicesWithBitLockerKeys, showDriveInfo: true, hideTpm: false, groupByLocation: returnLocations);
    }
}
