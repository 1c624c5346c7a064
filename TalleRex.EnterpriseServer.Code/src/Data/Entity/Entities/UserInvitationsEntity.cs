using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserInvitations (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class UserInvitationsEntity
    {
        [Key]
        public int ID { get; set; }
        public int UserId { get; set; }
        public string InviteCode { get; set; }
        public DateTime CreatedCode { get; set; }
        public DateTime? ExpiredCode { get; set; }
    }
}
