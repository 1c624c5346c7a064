using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// An item that an Azure Recovery Services vault protects: a row of AzureBackupsProtectedItems (TalleRex.EnterpriseServer.DataBase's
    /// migrations 3045, 3048, 3058), which TalleRex.EnterpriseServer.Code's AzureDataProvider reads by Id; Type tells which detail table
    /// holds the rest.
    /// </summary>
    [Serializable]
    public class AzureProtectedItem
    {
        /// <summary>
        /// The row's Id when read from AzureBackupsProtectedItems; in a package from the server agent, the item's Azure
        /// id (SaveBackupPackage stores it as AzureId), hence a string.
        /// </summary>
        public string Id { get; set; }
        public int ItemId { get; set; }
        public string AzureId { get; set; }
        public string AzureVaultId { get; set; }
        public string Name { get; set; }
        public AzureProtectedItemType Type { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>The vault of an item in a package from the server agent (stored as AzureVaultId).</summary>
        public string VaultId { get; set; }
        public VmProperties Vm { get; set; }
        public BackupAgentProperties BackupAgent { get; set; }
        public ReplicationItemProperties ReplicationItem { get; set; }
        public DpmProperties Dpm { get; set; }
        public SqlProperties Sql { get; set; }
        public StorageProperties Storage { get; set; }
        public AzureFileShareProperties AzureFileShare { get; set; }
        public Microsoft365BackupProperties Microsoft365Backup { get; set; }
    }
}
