// Declared by no folder; the members are the ones the enterprise server names (015 Data/AzureDataProvider.cs,
// MicrosoftOnlineServices/MicrosoftOnlineServicesController.15.cs). 015 stores the value as an int
// (AzureBackupsProtectedItems.Type); no line of the tree fixes the numbers, so they follow the order below.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    public enum AzureProtectedItemType
    {
        Vm,
        BackupAgent,
        ReplicationItem,
        Dpm,
        Sql,
        AzureStorage,
        AzureFileShare,
        Microsoft365Backup,
        AzureVm,
        MabFileFolder,
        ReplcatedVm,
        SqlInAzureVmDatabase,
        StorageAccount,
        ClassicStorageAccountFileShare,
        M365
    }
}
