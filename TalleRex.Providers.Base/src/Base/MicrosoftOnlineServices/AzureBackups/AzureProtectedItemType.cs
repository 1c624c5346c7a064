// The enterprise server (TalleRex.EnterpriseServer.Code Data/AzureDataProvider.cs, MicrosoftOnlineServicesController.GenerateBackupReportNotificationsLetterBytes)
// stores the value as an int (AzureBackupsProtectedItems.Type).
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
