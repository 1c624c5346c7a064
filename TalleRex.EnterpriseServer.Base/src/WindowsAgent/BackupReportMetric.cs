namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportMetric
    {
        /// <summary>
        /// None is 0 implicitly. The metrics follow in order from 1 to 5.
        /// </summary>
        None,
        Offline,
        ConnectError,
        LicenseError,
        LowSpace,
        NotSeen,
        // The names WindowsAgentDataProvider gives the same metrics.
        Nothing = None,
        Online = Offline,
        DbConnection = ConnectError,
        License = LicenseError,
        // The Azure backup report's metric (MicrosoftOnlineServicesController.AzureBackupNotificationLetters): every backup item, whatever its state.
        TotalBackupItems = 6,
        // The names TalleRex.Portal.Modules's backup report screens give the same metrics.
        DbConnectionError = ConnectError,
        ConnectErrors = ConnectError,
        LicenseErrors = LicenseError,
        NotSeenVms = NotSeen
    }
}
