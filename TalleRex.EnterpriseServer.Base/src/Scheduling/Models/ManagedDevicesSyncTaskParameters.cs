/*
 * Settings for the Azure managed devices sync task; the title starts as the
 * AzureManagedDevicesSync constant, Enabled starts false and ServiceLevelIds starts null.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class ManagedDevicesSyncTaskParameters
    {
        public const string AzureManagedDevicesSync = "Azure Managed Devices Sync";

        public string TaskNameTitle { get; set; } = AzureManagedDevicesSync;
        public bool Enabled { get; set; }
        public ScheduleInfo ScheduleInfo { get; set; } = new ScheduleInfo();
        public int[] ServiceLevelIds { get; set; }
    }
}
