using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of ManagedDevice that TalleRex.EnterpriseServer.DataBase's migrations add and WindowsAgentController reads.
    public partial class ManagedDeviceEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
    }
}
