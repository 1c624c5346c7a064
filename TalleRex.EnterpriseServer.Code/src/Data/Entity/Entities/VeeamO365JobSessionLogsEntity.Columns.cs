using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of VeeamO365JobSessionLogs that TalleRex.EnterpriseServer.DataBase's migrations add and WindowsAgentController reads.
    public partial class VeeamO365JobSessionLogsEntity
    {
        [Key]
        public int Id { get; set; }
        public int SessionId { get; set; }
    }
}
