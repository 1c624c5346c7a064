using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorSuspendedAccessGroups: An account taken out of a connection's access group when it was suspended, to put back on restore.
    /// </summary>
    [Table("ConnectorSuspendedAccessGroups")]
    public partial class ConnectorSuspendedAccessGroupEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public int AccountId { get; set; }
        public string GroupId { get; set; }
        public string AzureObjectId { get; set; }
        public DateTimeOffset SuspendedAt { get; set; }
    }
}
