using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of WinAgentSettingsKeys: the name of a Windows agent setting (the key an application row points at).
    /// </summary>
    public partial class WinAgentSettingsKeysEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
