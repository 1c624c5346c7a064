/*
 * Contract for the ConnectWise policy: reads the settings, which may be null, checks whether the
 * integration is enabled, verifies a settings model, and stores per-user key and connection-string
 * values in a key vault.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces
{
    public interface IConnectWisePolicy
    {
        ConnectWisePolicySettingsModel? GetSettings();
        bool IsConnectWiseIntegrationEnabled();
        bool VerifyConnectWiseSettings(ConnectWisePolicySettingsModel connectWisePolicySettings);
        void SaveConnectWisePrivateKeyToKeyVault(int userId, string privateKey);
        void SaveConnectWisePublicKeyToKeyVault(int userId, string privateKey);
        void SaveConnectWiseDbConnectionStringToKeyVault(int userId, string privateKey);
    }
}
