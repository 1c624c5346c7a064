using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetsLog: what a user (UserId) did to an asset (AssetId), and when.
    /// </summary>
    public partial class AssetsLogEntity
    {
        [Key]
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int? UserId { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string Comment { get; set; }

        public AssetManagerAssetsEntity Asset { get; set; }
        public UsersEntity User { get; set; }
    }
}
