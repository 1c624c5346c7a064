using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PeerRoleModules (the columns EsMapper copies to and from PeerRoleModule).
    /// </summary>
    public partial class PeerRoleModulesEntity
    {
        [Key]
        public int Id { get; set; }
        public int PeerRoleId { get; set; }
        public string Page { get; set; }
        public string Control { get; set; }
        public int AccessType { get; set; }
    }
}
