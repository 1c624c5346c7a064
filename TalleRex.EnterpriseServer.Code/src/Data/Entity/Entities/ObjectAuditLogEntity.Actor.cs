using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ObjectAuditLogEntity
    {
        /// <summary>The user who made the change (ActorId).</summary>
        [ForeignKey(nameof(ActorId))]
        public UsersEntity Actor { get; set; }
    }
}
