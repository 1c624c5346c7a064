using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Applications (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ApplicationsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Vendor { get; set; }
        public int? WinAgentSettingsKeyId { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(WinAgentSettingsKeyId))] public WinAgentSettingsKeysEntity WinAgentSettingsKey { get; set; }
    }
}
