using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the WinAgentSettingsValuesExpandedDecrypted view (TalleRex.EnterpriseServer.DataBase's Migration4987): a settings profile's effective
    /// values (own value where the user may control it, else the parent's), one column per setting.
    /// </summary>
    public partial class WinAgentSettingsValuesExpandedDecryptedEntity
    {
        [Key]
        public int SettingId { get; set; }
        public bool? ScreenConnectIntegration { get; set; }
        public int? NumberOfDaysBeforeOrphaned { get; set; }
        public int? LowSpaceAlert { get; set; }
        public int? SLAForNumberOfDays { get; set; }
        public bool? CheckOSVersion { get; set; }
        public int CloudUpdateMode { get; set; }
        public int CloudUpdateFallbackMode { get; set; }
        public int QualityUpdatesDeferralPeriodInDays { get; set; }
        public int DeadlineForQualityUpdatesInDays { get; set; }
        public int DeadlineGracePeriodInDays { get; set; }
        public bool QualityUpdatesPaused { get; set; }
    }
}
