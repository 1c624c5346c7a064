using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceInfo: what a device's agent last reported of it (OS, joins, update policy, ScreenConnect,
    /// Autopilot) and its DEX roll-up, one row per Device (same Id and Guid).
    /// </summary>
    public partial class DeviceInfoEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string OsCaption { get; set; }
        public string OsBuildNumber { get; set; }
        public string AgentVersion { get; set; }
        public bool AzureAdJoined { get; set; }
        public Guid? AzureAdId { get; set; }
        public bool? WuPolicyGpoManaged { get; set; }
        public string ScreenConnectId { get; set; }
        public Guid? WindowsAutopilotId { get; set; }
        public string WindowsAutopilotState { get; set; }
        public int? DexScoreOverall { get; set; }
        public byte? DexBand { get; set; }
        public int? DexReasons { get; set; }
        public short? TopIssueFactor { get; set; }
        public string TopIssueText { get; set; }
        public DateTime? DexGeneratedUtc { get; set; }
        public byte? DexRollupIssue { get; set; }
    }
}
