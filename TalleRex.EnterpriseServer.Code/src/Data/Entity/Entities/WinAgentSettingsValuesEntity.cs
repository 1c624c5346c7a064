using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of WinAgentSettingsValues: the (encrypted) value of one key in one Windows agent setting (Migration 0006).
    /// </summary>
    [PrimaryKey(nameof(SettingId), nameof(KeyId))]
    public partial class WinAgentSettingsValuesEntity
    {
        public int SettingId { get; set; }
        public int KeyId { get; set; }
        public string Value { get; set; }
        public bool? AllowUserControl { get; set; }
    }
}
