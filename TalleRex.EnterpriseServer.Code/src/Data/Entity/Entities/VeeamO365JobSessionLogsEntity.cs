using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VeeamO365JobSessionLogs (the columns EsMapper copies to and from VeeamO365JobSessionLog).
    /// </summary>
    public partial class VeeamO365JobSessionLogsEntity
    {
        public Guid VeeamId { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public string Title { get; set; }
    }
}
