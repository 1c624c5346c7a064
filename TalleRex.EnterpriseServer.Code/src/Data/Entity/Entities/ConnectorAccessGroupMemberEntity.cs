using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorAccessGroupMembers: A member of a connection's Entra access group as the last reconcile read it.
    /// </summary>
    [Table("ConnectorAccessGroupMembers")]
    public partial class ConnectorAccessGroupMemberEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public string AzureObjectId { get; set; }
        public string UserPrincipalName { get; set; }
        public int? CynedexAccountId { get; set; }
        public DateTimeOffset CapturedAt { get; set; }
    }
}
