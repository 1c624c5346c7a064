namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class RepairSharepointOnlineOneDriveShortcutsTaskParams
    {
        public bool Enabled { get; set; }
        public string TaskNameTitle { get; set; }
        public string Email { get; set; }
        public bool FindErrorsOnly { get; set; }

        public ScheduleInfo ScheduleInfo { get; set; } = new ScheduleInfo();

        /// <summary>
        /// Can be null if all customers must be processed or collection of service level ids to filter customers.
        /// </summary>
        public int[] ServiceLevelIds { get; set; }
    }
}
