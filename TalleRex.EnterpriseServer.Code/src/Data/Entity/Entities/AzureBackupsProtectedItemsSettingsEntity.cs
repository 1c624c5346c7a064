using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureBackupsProtectedItemsSettings (the columns EsMapper copies to and from AzureBackupsProtectedItemsSettings).
    /// </summary>
    public partial class AzureBackupsProtectedItemsSettingsEntity
    {
        public int ItemId { get; set; }
        public string AzureId { get; set; }
        public bool Archived { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(ItemId))] public ServiceItemsEntity Item { get; set; }
    }
}
