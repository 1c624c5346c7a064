/*
 * Settings for the Intune sync task; Enabled starts true and TaskName starts null, because
 * DefaultTaskName is not assigned to it here.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class IntuneSyncTaskParameters
    {
        public const string DefaultTaskName = "Intune Sync";

        public bool Enabled { get; set; } = true;

        public ScheduleInfo ScheduleInfo { get; set; } = new ScheduleInfo();

        public string TaskName { get; set; }

        public int[] ServiceLevelIds { get; set; }
    }
}
