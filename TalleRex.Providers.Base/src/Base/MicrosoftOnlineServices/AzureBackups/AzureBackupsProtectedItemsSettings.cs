using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// The settings of one protected item of an organization's Azure backups (a row of the
    /// AzureBackupsProtectedItemsSettings table, keyed on ItemId and AzureId together; TalleRex.EnterpriseServer.DataBase's
    /// Migration4438 adds Archived).
    /// </summary>
    [Serializable]
    public class AzureBackupsProtectedItemsSettings
    {
        public int ItemId { get; set; }
        public string AzureId { get; set; }
        public bool Archived { get; set; }
        /// <summary>Null: the backup policy's MinSqlRetentionDaysCount applies (AzureDataProvider.SaveBackupPackage).</summary>
        public int? MinSqlRetentionDaysCount { get; set; }
    }
}
