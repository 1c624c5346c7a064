using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureBackupsProtectedItems (TalleRex.EnterpriseServer.DataBase Migration3039/3045): the columns MicrosoftOnlineServicesController reads
    /// through EF (AzureDataProvider reads and writes the rest with SQL).
    /// </summary>
    public partial class AzureBackupsProtectedItemsEntity
    {
        [Key] public int Id { get; set; }
        public int? ItemId { get; set; }
    }

    // The settings row is one per protected item of an organization: ItemId and AzureId together (the upsert's key).
    [Microsoft.EntityFrameworkCore.PrimaryKey(nameof(ItemId), nameof(AzureId))]
    public partial class AzureBackupsProtectedItemsSettingsEntity
    {
    }
}
