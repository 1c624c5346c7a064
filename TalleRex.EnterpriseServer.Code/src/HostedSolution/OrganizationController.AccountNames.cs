using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.System;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: account names, schedule tasks, manager rules, the WebDav
// portal's settings and password-reset tokens.
public partial class OrganizationController
{
    // The directory's limit for a pre-Windows 2000 logon name (sAMAccountName).
    private const int MaxAccountNameLength = 20;

    #region Account names

    public string GetAccountName(string loginName)
    {
        // DOMAIN\name and name@domain both give name.
        if (string.IsNullOrEmpty(loginName))
            return loginName;
        int slash = loginName.IndexOf('\\');
        if (slash >= 0)
            loginName = loginName.Substring(slash + 1);
        int at = loginName.IndexOf('@');
        return at >= 0 ? loginName.Substring(0, at) : loginName;
    }

    public string BuildAccountNameEx(Organization org, string name, string knownObject = null)
    {
        // The name without the characters a logon name may not hold, cut to the directory's
        // limit; a taken name gets a number at its end (name1, name2, ...), still within the limit.
        var invalid = "\"/\\[]:;|=,+*?<>@ ".ToCharArray();
        var baseName = new string((name ?? string.Empty).Where(c => !invalid.Contains(c) && !char.IsControl(c)).ToArray()).Trim('.');
        if (baseName.Length > MaxAccountNameLength)
            baseName = baseName.Substring(0, MaxAccountNameLength);
        var accountName = baseName;
        for (int counter = 1; accountName.Length == 0 || AccountExists(accountName, org, knownObject); counter++)
        {
            var suffix = counter.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            accountName = baseName.Substring(0, Math.Min(baseName.Length, MaxAccountNameLength - suffix.Length)) + suffix;
        }
        return accountName;
    }

    public bool AccountExists(string accountName, Organization org, string knownObject = null)
    {
        // Taken in the panel's accounts, or in the directory (by another object than knownObject).
        if (_dataProvider.ExchangeAccountExists(accountName))
            return true;
        var proxy = GetOrganizationProxy(org.ServiceId);
        return knownObject == null ? proxy.DoesSamAccountNameExist(accountName) : proxy.DoesSamAccountNameExistNotKnown(accountName, knownObject);
    }

    #endregion

    #region Schedule tasks

    public int AddScheduleTask(int packageId, string taskId, string taskName, string scheduleTypeId, params ScheduleTaskParameterInfo[] scheduleTaskParameters)
    {
        // As the scheduler's own one-time tasks are built: each parameter names the task, an
        // eight-hour run limit, normal priority; the task starts now.
        foreach (var parameter in scheduleTaskParameters ?? Array.Empty<ScheduleTaskParameterInfo>())
        {
            parameter.TaskId = taskId;
        }
        return _schedulerController.Value.AddScheduleInternal(new ScheduleInfo
        {
            PackageId = packageId,
            TaskId = taskId,
            ScheduleName = taskName,
            ScheduleTypeId = scheduleTypeId,
            FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
            ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
            Interval = 3600,
            StartTime = DateTime.Now,
            MaxExecutionTime = 28800,
            PriorityId = "Normal",
            Enabled = true,
            WeekMonthDay = 1,
            HistoriesNumber = 0,
            Parameters = scheduleTaskParameters,
        });
    }

    #endregion

    #region Organization rules and portal settings

    public bool CheckRequiredManager(int itemId)
    {
        return GetOrganizationGeneralSettings(itemId).RequireManager;
    }

    public bool NotifyMissingManager(int itemId)
    {
        return GetOrganizationGeneralSettings(itemId).NotifyMissingManager;
    }

    public SystemSettings GetWebDavSystemSettings()
    {
        return _systemController.Value.GetSystemSettingsInternal(SystemSettings.WEBDAV_PORTAL_SETTINGS, false);
    }

    public AccessToken CreatePasswordResetAccessToken(int itemId, int accountId, string sendTo)
    {
        // The token lives as long as the WebDav portal's password-reset link setting says (hours).
        int lifeSpanHours = GetWebDavSystemSettings()?.GetValueOrDefault(SystemSettings.WEBDAV_PASSWORD_RESET_LINK_LIFE_SPAN, 0) ?? 0;
        var tokenGuid = Guid.NewGuid();
        _dataProvider.AddAccessToken(tokenGuid, accountId, itemId, DateTime.Now.AddHours(lifeSpanHours > 0 ? lifeSpanHours : DefaultPasswordResetLinkLifeSpanHours), AccessTokenTypes.PasswordReset, sendTo);
        return GetAccessToken(tokenGuid, AccessTokenTypes.PasswordReset);
    }

    // Used when the WebDav portal settings name no life span for the password-reset link.
    private const int DefaultPasswordResetLinkLifeSpanHours = 24;

    #endregion
}
