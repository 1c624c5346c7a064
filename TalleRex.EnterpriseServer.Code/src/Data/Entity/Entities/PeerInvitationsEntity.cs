using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PeerInvitations (the columns TalleRex.EnterpriseServer.DataBase's paged peer-invitation procedure reads).
    /// </summary>
    public partial class PeerInvitationsEntity
    {
        [Key]
        public int ID { get; set; }
        public int UserId { get; set; }
        public string InviteCode { get; set; }
        public DateTime CreatedCode { get; set; }
        public DateTime? ExpiredCode { get; set; }
    }
}
