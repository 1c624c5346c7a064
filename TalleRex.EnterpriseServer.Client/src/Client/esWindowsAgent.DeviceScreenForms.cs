namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The forms of the portal's device screens (TalleRex.Portal.Modules) that esWindowsAgent's other parts hold with more parameters.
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

        /// <summary>
        /// The Devices screen's key renewal, which names no lifetime: the default one (TalleRex.EnterpriseServer.Base's UserlessKeyLifetime: TwoDays is the default).
        /// </summary>
        public void RenewUserlessKey(int itemId)
        {
            RenewUserlessKey(itemId, TalleRex.EnterpriseServer.Base.WindowsAgent.UserlessKeyLifetime.TwoDays);
        }

        /// <summary>
        /// DeviceDetails' "force full Veeam sync": the enterprise server serves no esWindowsAgent action of that name (TalleRex.EnterpriseServer.Code's
        /// data provider has the reset, no controller reaches it), so the call throws.
        /// </summary>
        public void ForceFullBackupSync(int deviceId)
        {
            throw new System.NotSupportedException("The enterprise server serves no esWindowsAgent/ForceFullBackupSync.");
        }
    }
}
