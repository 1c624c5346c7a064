using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// An item that an Azure Recovery Services vault protects: a row of AzureBackupsProtectedItems (018's
    /// migrations 3045, 3048, 3058), which 015's AzureDataProvider reads by Id; Type tells which detail table
    /// holds the rest.
    /// </summary>
    [Serializable]
    public class AzureProtectedItem
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string AzureId { get; set; }
        public string AzureVaultId { get; set; }
        public string Name { get; set; }
        public AzureProtectedItemType Type { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
