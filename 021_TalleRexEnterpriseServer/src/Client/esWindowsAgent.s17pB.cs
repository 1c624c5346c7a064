namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The forms of the portal's device screens (041) that esWindowsAgent's other parts hold with more parameters.
    /// </summary>
    public partial class esWindowsAgent
    {
        /// <summary>
        /// The two-argument import of the portal's RemoteAdImport: the contract it was written for
        /// (IesWindowsAgentContract.ImportRemoteAdUsers(deviceId, userIds)) maps no users, so autoMapping is off.
        /// </summary>
        public void ImportRemoteAdUsers(int deviceId, int[] userIds)
        {
            ImportRemoteAdUsers(deviceId, userIds, false);
        }
    }
}
