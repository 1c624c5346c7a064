using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of dbo.PeerRoleReshares: a peer role shared on to a reseller.
    /// </summary>
    public partial class PeerRoleResharesEntity
    {
        [Key]
        public int Id { get; set; }
        public int PeerRoleId { get; set; }
        public int ResellerId { get; set; }
    }
}
