using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    /// Command runner for user less registred notification.
    /// </summary>
    [CommandRunner(typeof(UserlessRegistredCommand))]
    public class UserlessRegistredCommandRunner : CommandRunnerBase, ICommandRunner
    {
        /// <summary>
        /// Executes the given command to update API 
        /// settings based on the provided API key.
        /// </summary>
        /// <param name="command">The command object containing the API key.</param>
        public void Execute(object command)
        {
            UserlessRegistredCommand typedCommand = (UserlessRegistredCommand)command;
            ApiKeyModel apiKeyModel = new ApiKeyModel
            {
                Key = typedCommand.ApiKey,
            };

            // The URL stays unset when no system-level credential is stored, and the key is then
            // saved without one.
            var systemCredential = 
                DeviceSettingsHelper.GetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.SystemLevelCredential);

            if (systemCredential is not null)
            {
                // The API endpoint is looked up from the credential's Username, used as a domain
                // name.
                apiKeyModel.Url = Singleton<ApiService>.Inst.GetApiByDomainName(systemCredential.Username);
            }

            // Only a shortened key is logged, so the full key never reaches the log.
            Log.Info($"Set Api Key {apiKeyModel.Key?.Ellipsis(10)}, url {apiKeyModel.Url}");
            Singleton<SystemApiService>.Inst.SetApiKey(apiKeyModel);

            // Clears the system-level credential after the key is set, so later commands skip the
            // URL lookup.
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.SystemLevelCredential] = null;
        }

        public bool IsLongRunning => false;
    }
}
