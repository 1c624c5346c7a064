namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Puts the user's session back to the organization's configuration, in the order of the
    /// older generation's repair: the service repairs the settings key, then the API key, trusted
    /// sites, RemoteApps, the federated search connector and the e-mail signature are set again. A failing step stops the rest and
    /// is thrown to the caller.
    /// </summary>
    public class RepairService : Singleton<RepairService>
    {
        private RepairService()
        {
        }

        /// <param name="forced">Provisions every RemoteApp and the search connector again instead of only what changed.</param>
        public void Run(bool forced)
        {
            Log.Info($"Repair settings (forced: {forced})...");
            Singleton<ServiceManagerProvider>.Inst.GetServiceManager().RepairRegistry();
            Singleton<UserApiService>.Inst.SetUpApiKey();
            Singleton<TrustedSitesService>.Inst.SetTrustedSites();
            Singleton<RemoteAppService>.Inst.SetUpConnection(forced);
            Singleton<FederatedSearchService>.Inst.AddCustomSearchConnector(forced);
            Singleton<OutlookSignatureService>.Inst.SetEmailSignature();
            Log.Info("Repair settings complete.");
        }

        /// <summary>
        /// Run at the user's sign-in: the settings are repaired and the user's heartbeat is sent,
        /// so the server learns who works on the device.
        /// </summary>
        public void InitializeOnLogon()
        {
            Run(false);
            Singleton<CommunicationService>.Inst.Heartbeat();
        }
    }
}
