/*
 * Device list filters with explicit values 0 to 27 and All (0) the default; each name has its own
 * value.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum DeviceFilterStatus
    {
        All = 0,
        /// <summary>
        /// Values 1 to 3 match DeviceConnectStatus Online, Offline and Orphaned by number.
        /// </summary>
        OnlineDevices = 1,
        OfflineDevices = 2,
        OrphanedDevices = 3,
        AgentsNotUpToDate = 4,
        LowDriveSpace = 5,
        FirewallNotOptimal = 6,
        AntiVirusNotOptimal = 7,
        MissingUpdates = 8,
        /// <summary>
        /// WorkStation 9 and Server 10 do not match DeviceType (0, 1), so convert between the two
        /// by name, not by number.
        /// </summary>
        WorkStation = 9,
        Server = 10,
        NotConnectedToAzure = 11,
        NotLoggedInWithAzure = 12,
        NotJoinedToIntune = 13,
        NotMeetingSla = 14,
        EndOfServicing = 15,
        PendingReboot = 16,
        Wifi = 17,
        Wired = 18,
        // Names WindowsAgentController's settings-status buckets use (.36, .51); no stored selection carries them.
        ConnectedStatus = 19,
        ForOsVersionWithUpdateError = 20,
        UnhealthyOsBelowSupported = 21,
        ForOsVersionWithUpdateRequiredOrAvailable = 22,
        ComplianceSla = 23,
        ComplianceMaintenance = 24,
        ComplianceUpdates = 25,
        HasManagedWindowsUpdateIssues = 26,
        HasWindowsUpdateErrors = 27
    }
}
