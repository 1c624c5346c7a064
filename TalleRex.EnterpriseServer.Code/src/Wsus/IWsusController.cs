namespace TalleRex.EnterpriseServer.Code.Wsus
{
    /// <summary>
    /// WSUS side of the Windows agent's Autopilot settings: sends each WSUS service the
    /// organizations' computer groups and the devices that belong in them.
    /// </summary>
    public interface IWsusController
    {
        /// <summary>
        /// Runs as a task: for every service of the Wsus resource group, the computer groups of the
        /// organizations in its spaces are synced, and the Purview Information Protection address
        /// the server answers with is stored in the root Windows agent settings.
        /// </summary>
        void SyncAutopilotComputerGroups();
    }
}
