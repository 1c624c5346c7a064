using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.Cryptography;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Deferred switching on or off of an account (one-time schedules of SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF, Migration
/// 4647, which OrgUserDeferredOnOffTask runs), the Intune offer check and the states lookup.
/// </summary>
public partial class OrganizationController
{
    private const string OrgUserDeferredOnOffTaskId = "SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF";

    private ICryptoController CryptoController => _serviceProvider.GetRequiredService<ICryptoController>();

    /// <summary>
    /// Schedules the account's switch on (activate) or off at scheduleDate, replacing a schedule it already has; the
    /// create-user data goes with it as JSON, its password encrypted (the task decrypts it). Returns the schedule id.
    /// </summary>
    public int ScheduleOrgUserDeferredOnOff(int orgItemId, int accountId, DateTime scheduleDate, bool activate, CreateUserTaskExecuteDataModel data)
    {
        var org = GetOrganization(orgItemId);
        if (org == null)
            return -1;

        CancelScheduledOrgUserDeferredOnOff(accountId);

        string dataJson = string.Empty;
        if (data != null)
        {
            var stored = JsonConvert.DeserializeObject<CreateUserTaskExecuteDataModel>(JsonConvert.SerializeObject(data));
            if (!string.IsNullOrEmpty(stored.PasswordString))
                stored.PasswordString = CryptoUtils.Encrypt(stored.PasswordString, CryptoController);
            dataJson = JsonConvert.SerializeObject(stored);
        }

        var parameters = new[]
        {
            new ScheduleTaskParameterInfo { ParameterId = "ACCOUNT_ID", DataType = ScheduleTaskParameterType.String, ParameterValue = accountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) },
            new ScheduleTaskParameterInfo { ParameterId = "ACTIVATE", DataType = ScheduleTaskParameterType.Boolean, ParameterValue = activate.ToString() },
            new ScheduleTaskParameterInfo { ParameterId = "DATA", DataType = ScheduleTaskParameterType.String, ParameterValue = dataJson }
        };
        var name = $"{(activate ? "Activate" : "Deactivate")} account {accountId}";
        return _schedulerController.Value.CreateOneTimeTaskAtTime(org.PackageId, OrgUserDeferredOnOffTaskId, name, parameters, scheduleDate);
    }

    /// <summary>Deletes the account's deferred switch schedule; returns it, or null when there was none.</summary>
    public ScheduleInfo CancelScheduledOrgUserDeferredOnOff(int accountId)
    {
        var schedule = GetScheduledOrgUserDeferredOnOff(accountId);
        if (schedule != null)
            _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
        return schedule;
    }

    public ScheduleInfo GetScheduledOrgUserDeferredOnOff(int accountId)
    {
        return _schedulerController.Value.GetSchedulersByTask(OrgUserDeferredOnOffTaskId, "ACCOUNT_ID", accountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture))
            .FirstOrDefault();
    }

    public List<ScheduleInfo> GetAllOrgUserDeferredOnOffSchedules(int orgItemId)
    {
        var org = GetOrganization(orgItemId);
        if (org == null)
            return new List<ScheduleInfo>();

        return _schedulerController.Value.GetSchedulesByTask(org.PackageId, OrgUserDeferredOnOffTaskId);
    }

    /// <summary>Whether the licences of the organization's users include the Intune resource group.</summary>
    public bool OrgHasOfferWithIntuneResourceGroup(int orgItemId)
    {
        return (_microsoftOnlineServicesController.Value.GetOrgUsersO365ResourceGroups(orgItemId) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup>())
            .Any(g => string.Equals(g.Name, nameof(O365ResourceGroups.Intune), StringComparison.OrdinalIgnoreCase));
    }

    public Task<List<LookupItem<string>>> GetStatesLookup(int countryId)
    {
        return Task.FromResult(ObjectUtils.CreateListFromDataReader<State>(_dataProvider.GetStatesByCountryId(countryId))
            .Select(s => new LookupItem<string> { Id = s.Code, Name = s.Name })
            .ToList());
    }

    /// <summary>Deletes the space's Microsoft 365 user sync schedules of the organization (their ORGANIZATION_ITEM_ID).</summary>
    public void RemoveUserSyncTaskSchedulesForOrg(int orgItemId, int packageId)
    {
        var schedules = _schedulerController.Value.GetSchedulersByTask("SCHEDULE_TASK_MOS_O365_USER_SYNC", "ORGANIZATION_ITEM_ID",
            orgItemId.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
        foreach (var schedule in schedules.Where(s => s.PackageId == packageId))
            _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
    }
}
