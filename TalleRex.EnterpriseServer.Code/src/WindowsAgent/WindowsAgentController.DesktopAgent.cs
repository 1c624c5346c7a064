using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// What the desktop agent asks for itself (its api/v2 routes), for the device and organization its
/// token names and, where the user signed in, the organization user of that login.
/// </summary>
public partial class WindowsAgentController
{
    /// <summary>
    /// Registers the device and its user (RegisterDevice), keeps the reported information and hands
    /// back the device's waiting commands; a refused registration answers its error code
    /// (-3703 for a device deleted in the portal, which the agent then removes).
    /// </summary>
    public AgentResult Heartbeat(Guid deviceGuid, DeviceType deviceType, int itemId, string login, HeartbeatModel model)
    {
        int accountId = login == null ? 0 : FindAgentUser(itemId, login)?.AccountId ?? 0;
        int result = RegisterDevice(model.Guid, deviceGuid, deviceType, model.UserName, model.DeviceName, itemId, accountId,
            model.NeedAzureIoT, model.FirstHeartbeat, null);
        if (result < 0)
        {
            return new AgentResult { ResultCode = result, Error = BusinessErrorCodes.GetName(result) };
        }

        int deviceId = GetDeviceLiteForOrg(deviceGuid, itemId).Id;
        if (model.Info != null)
        {
            SetInfo(deviceId, JsonConvert.SerializeObject(model.Info));
        }

        return new AgentResult
        {
            ResultCode = result,
            CommandsToExecute = GetDeviceCommandsByDeviceId(deviceId)
                .Select(c => new AgentCommand { Id = c.ID, CommandType = c.CommandType, SerializedContent = c.SerializedContent })
                .ToArray()
        };
    }

    /// <summary>
    /// The device's API key; a provisioning device that has none yet is registered for the
    /// organization and given a new one.
    /// </summary>
    public string GetAgentApiKey(Guid deviceGuid, int itemId)
    {
        var device = GetDeviceLiteWithApiKeyForOrg(deviceGuid, itemId);
        if (!string.IsNullOrEmpty(device?.ApiKey))
        {
            return device.ApiKey;
        }

        if (device == null)
        {
            CreateDeviceForApiKey(deviceGuid, itemId);
        }

        string apiKey = GenerateApiKey();
        SetDeviceApiKey(deviceGuid, apiKey, itemId);
        return apiKey;
    }

    /// <summary>
    /// The HTML and text of the signature set on the user's mailbox; null when none is set.
    /// </summary>
    public Tuple<string, string> GetAgentUserEmailSignature(int itemId, string login)
    {
        var user = FindAgentUser(itemId, login);
        int? signatureId = user == null ? null : _exchangeServerController.Value.GetExchangeAccountSignatureIds(user.AccountId, itemId).EmailSignatureId;
        return signatureId.HasValue ? _exchangeServerController.Value.GetExchangeAccountEmailSignatureText(user.AccountId, itemId, signatureId.Value) : null;
    }

    /// <summary>
    /// Which Exchange the user's mailbox is on, for the Outlook profile: the organization's Exchange
    /// service (its server and autodiscover domain) or Exchange Online.
    /// </summary>
    public MapiModel GetAgentUserMapiModel(int itemId, string login)
    {
        var user = FindAgentUser(itemId, login);
        var model = new MapiModel
        {
            IsExchangeOnPremiseAccountExist = user?.AccountType == ExchangeAccountType.Mailbox,
            IsExchangeOnlineAccountExist = user?.AccountType == ExchangeAccountType.OnlineMailbox
        };
        if (model.IsExchangeOnPremiseAccountExist)
        {
            int serviceId = _packageController.Value.GetPackageServiceId(_organizationController.Value.GetOrganization(itemId).PackageId, ResourceGroups.Exchange);
            model.ServerName = serviceId > 0 ? _serverController.Value.GetServiceInfo(serviceId)?.ServerName : null;
            model.AutodiscoverRedirectServerFqdn = _exchangeServerController.Value.GetAutodiscoverRedirectServerFqdn(itemId);
        }

        return model;
    }

    public async Task<bool> IsUserValidForAadMigration(int itemId, string username, string password)
    {
        return await IsOrgAzureAdMigrationEnabled(itemId) && _organizationController.Value.ValidateCredentials(username, password, itemId, true);
    }

    public string GetAgentUserMigrationDestinationUpn(int itemId, string login)
    {
        var user = FindAgentUser(itemId, login);
        return user == null ? null : _organizationController.Value.GetMigrationDestinationUpn(user.AccountId);
    }

    private OrganizationUser FindAgentUser(int itemId, string login)
    {
        var user = string.IsNullOrEmpty(login) ? null : _organizationController.Value.GetAccountByUserPrincipalName(login);
        return user?.ItemId == itemId ? user : null;
    }
}
