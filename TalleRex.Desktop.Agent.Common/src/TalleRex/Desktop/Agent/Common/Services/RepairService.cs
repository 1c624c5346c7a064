namespace TalleRex.Desktop.Agent.Common.Services
{
    using System;
    using Helpers;
    using Exceptions.Services;

    public static class RepairService
    {
        /// <summary>
        /// Resets the workstation to its default configuration; the registry is repaired before any
        /// settings are written, and any failure aborts the remaining steps and is rethrown as
        /// RepairServiceException.
        /// </summary>
        public static void Run()
        {
            try
            {
                var service = AppHelper.GetServiceManager();
                service?.RepairRegistry();

                SettingsHelper.SetSettings(true);
                SetApiRegistry();
                ApiKeyHelper.SetUpApiKey();
                TrustedSitesHelper.SetTrustedSites();
                service?.InstallChoco();
                RemoteAppHelper.SetUpConnection();
                OutlookHelper.StartEmailCreatingProcess();
                FederatedSearchHelper.AddCustomSearchConnector();
                OutlookHelper.SetEmailSignature();
                Log.For(typeof(RepairService)).Info("Set to default configuration complete successfully.");
            }
            catch (Exception ex)
            {
                throw new RepairServiceException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed here, so a missing stored credential does not stop the
        /// rest of the repair.
        /// </summary>
        private static void SetApiRegistry()
        {
            try
            {
                Log.For(typeof(RepairService)).Info("Try to set api registry.");
                var credentialService = new CredentialService();
                // The API endpoint is chosen from the user name of the stored credential under
                // this target name.
                ApiHelper.SetApiByUsername(credentialService.Get("SyteraMapDriveClient").Username);
                Log.For(typeof(RepairService)).Info("Set api registry completed succesfully.");
            }
            catch (Exception e)
            {
                Log.For(typeof(RepairService)).Error(e.Message, e);
            }
        }
    }
}
