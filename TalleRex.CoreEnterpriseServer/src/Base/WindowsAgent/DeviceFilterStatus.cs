/*
 * Device list filters by state, problem or machine type; All is 0 and the rest are numbered
 * implicitly in order.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum DeviceFilterStatus
    {
        All = 0,
        OnlineDevices,
        OfflineDevices,
        OrphanedDevices,
        AgentsNotUpToDate,
        LowDriveSpace,
        FirewallNotOptimal,
        AntiVirusNotOptimal,
        MissingUpdates,
        WorkStation,
        Server
    }
}
