using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorAccessGroupState: The state of a connection's Entra access group (a ConnectorAccessGroupStatus value) as last checked.
    /// </summary>
    [Table("ConnectorAccessGroupState")]
    public partial class ConnectorAccessGroupStateEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ConnectionId { get; set; }
        public string GroupId { get; set; }
        public int Status { get; set; }
        public string Message { get; set; }
        public DateTimeOffset CheckedAt { get; set; }
    }
}
