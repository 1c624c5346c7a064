using System.Globalization;
using Newtonsoft.Json;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using DisableTask = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters.ImplementDisableUserOptionsTask;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the user-disable options and the account's proxy addresses.
public partial class OrganizationController
{
    public DisableUserOptionsTemplate GetDisableUserOptionsTemplate(int orgItemId)
    {
        // What the viewer may change decides the template; the organization is the same for every viewer.
        return DisableUserOptionsPolicy.BuildTemplate((perm, accessType) => _securityContext.HasPeerPerm(perm, accessType), _securityContext.AccountType);
    }

    public int RunImplementAllDisableUserOptionsTask(int itemId, OrganizationUser account, DisableUserOptions options)
    {
        // The one-time task ImplementDisableUserOptionsTask reads these parameters and mails its
        // outcome to the initiator.
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        var initiatorEmail = _userController.Value.GetUserInternally(_securityContext.User.UserId)?.Email ?? string.Empty;
        return _schedulerController.Value.CreateOneTimeTask(org.PackageId, DisableTask.ScheduleTaskId, "Implement disable user options for " + account.DisplayName,
        new[]
        {
            new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = DisableTask.OrganizationItemIdParameter, ParameterValue = itemId.ToString(CultureInfo.InvariantCulture) },
            new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = DisableTask.AccountIdParameter, ParameterValue = account.AccountId.ToString(CultureInfo.InvariantCulture) },
            new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = DisableTask.OptionsParameter, ParameterValue = JsonConvert.SerializeObject(options) },
            new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = DisableTask.InitiatorEmailParameter, ParameterValue = initiatorEmail },
        });
    }

    public void UpdateProxyAddress(Organization org, ExchangeAccount account)
    {
        // The directory object gets the account's stored addresses: the primary one and the others as aliases.
        var addresses = GetAccountEmailAddresses(org.Id, account.AccountId);
        var alternatives = addresses.Where(a => !string.Equals(a.EmailAddress, account.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase)).Select(a => a.EmailAddress).ToArray();
        GetOrganizationProxy(org.ServiceId).AddProxyAddresses(org.OrganizationId, account.AccountName, account.PrimaryEmailAddress, alternatives);
    }
}
