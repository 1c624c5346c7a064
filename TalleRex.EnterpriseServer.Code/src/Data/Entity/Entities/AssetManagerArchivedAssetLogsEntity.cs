using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerArchivedAssetLogs: a log line of an archived asset (ArchivedAssetId).
    /// </summary>
    public partial class AssetManagerArchivedAssetLogsEntity
    {
        [Key]
        public int Id { get; set; }
        public int ArchivedAssetId { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string Comment { get; set; }

        [ForeignKey(nameof(ArchivedAssetId))]
        public AssetManagerArchivedAssetsEntity Asset { get; set; }
    }
}
