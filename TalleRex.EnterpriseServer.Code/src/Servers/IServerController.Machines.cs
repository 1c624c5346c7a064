namespace TalleRex.EnterpriseServer.Code.Servers
{
    /// <summary>
    /// The member of IServerController the update dashboard's machine list reads (EsUpgradeHelper.GetServerMachines).
    /// </summary>
    public partial interface IServerController
    {
        /// <summary>
        /// Free disk space of the server in percent, shown as ServerMachine.ServerFreeSpacePercents; null when unknown.
        /// </summary>
        int? GetServerFreeSpacePercents(int serverId);
    }
}
