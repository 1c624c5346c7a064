using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of WinAgentSettings: a named Windows agent setting that devices point at (Device.SettingId).
    /// </summary>
    public partial class WinAgentSettingsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ItemId { get; set; }
    }
}
