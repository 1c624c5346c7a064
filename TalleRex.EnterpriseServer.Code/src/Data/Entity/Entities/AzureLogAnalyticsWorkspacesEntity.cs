using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureLogAnalyticsWorkspaces (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class AzureLogAnalyticsWorkspacesEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Name { get; set; }
        public string WorkspaceId { get; set; }
        public string PrimaryKey { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
