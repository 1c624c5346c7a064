using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of VeeamO365JobSessionObjects that TalleRex.EnterpriseServer.DataBase's migrations add and WindowsAgentController reads.
    public partial class VeeamO365JobSessionObjectsEntity
    {
        [Key]
        public int Id { get; set; }
        public int? ObjectId { get; set; }
        public int SessionId { get; set; }
    }
}
