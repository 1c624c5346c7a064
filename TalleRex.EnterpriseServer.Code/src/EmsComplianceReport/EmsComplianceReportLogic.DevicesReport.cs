/*
 * Builds the MFA and device sections of a compliance report for one organization, and turns device
 * lists into spreadsheet bytes. GetStrongAuthenticationData checks the location settings, the
 * Microsoft Online service and the O365 setup first. It then walks the O365 users at monitored
 * locations, works out each user's MFA state and counts it, and adds report rows chosen by
 * CheckIfUserNeedToBeIncludedInUsersMFAReport before filling those rows with settings and roles.
 * GetDevicesReportData fetches all devices with retries, drops those outside monitored locations
 * or excluded, and splits the rest into status buckets. The GenerateDevicesReport methods gather
 * those buckets or a given list, sort it and hand it to the Excel generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
{
    /// <summary>
    /// Returns a report with zero counts and no rows when no locations are monitored, when the
    /// package has no Microsoft Online service, or when O365 is not set up. Any other failure is
    /// logged as a warning and also yields an empty report, while cancellation propagates to the
    /// caller.
    /// </summary>
    public EMSReportUsersMFAReportData GetStrongAuthenticationData(int packageId, int orgId,
        OrganizationAzureSecuritySettings azureSecuritySettings, bool includeAllUsers,
        SecurityCompliancePolicySettingsModel securityCompliancePolicySettings)
    {
        _taskManager.Write($"Start GetStrongAuthenticationData for org id:{orgId}");

        var result = new EMSReportUsersMFAReportData();
        try
        {
            // Returning from inside the try still runs the finally block, so the "End" log line is
            // written on every path.
            if (azureSecuritySettings.EmsSettingsLocationsNone)
            {
                return result;
            }

            //Check Organization has Microsoft Online services
            if (_packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices") == 0)
            {
                return result;
            }

            if (!_organizationController.Value.IsO365SettingsSetUp(orgId))
            {
                return result;
            }

            // Read once per organization; when true, every counted user is treated as Enforced no
            // matter what the other checks below would say.
            var securityDefaultsEnabled = _microsoftOnlineServiceController.Value.SecurityDefaultsEnabled(orgId, true);
            // Materialized because the same list is scanned again after the loop to pick users for
            // enrichment.
            var organizationUsers = _organizationController.Value.GetOrganizationAllUsersOptimized(orgId)
                .Where(x => x.IsO365Account)
                .ToList();

            // That helper swallows its own errors and returns an empty array, so users then find
            // no match and are parsed with null data.
            var usersStrongAuthenticationData = GetUsersStrongAuthenticationData(orgId);

            var mfaEnforcementWithConditionalAccessRuleEnabled =
                EmsSettingsHelper.EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled(azureSecuritySettings);

            // Starts as an empty list so the membership check in the state decision stays valid
            // when the rule is off.
            IList<ExchangeAccount> mfaEnforcementEntraConditionalAccessRuleMembers = new List<ExchangeAccount>();
            if (mfaEnforcementWithConditionalAccessRuleEnabled)
            {
                // Membership in this named group is what qualifies a user for the
                // conditional-access states below.
                mfaEnforcementEntraConditionalAccessRuleMembers =
                    _microsoftOnlineServiceController.Value.GetO365GroupMembers(orgId, "CYNEDEX MFA Enforcement");
            }

            var includeEntraIdFreeUsersInMfaConditionalAccessEnabled =
                EmsSettingsHelper.IsIncludeEntraIdFreeUsersInMfaConditionalAccessEnabled(azureSecuritySettings,
                    securityCompliancePolicySettings);

            foreach (var user in organizationUsers)
            {
                _taskManager.InterruptionPoint();

                // Users outside the monitored locations are skipped before any counter is touched.
                if (!EmsSettingsHelper.CheckIfItemFitsEmsSettingsLocations(azureSecuritySettings, user.OrganizationLocationId))
                {
                    continue;

                }
                // Exclusion only adds to its own counter; the user is still counted as monitored,
                // evaluated, possibly listed and counted as enabled or non-compliant.
                if (user.ExcludeFromMFACompliance)
                {
                    result.NumberOfExcludedUsersFromMFAMonitoring += 1;
                }
                result.NumberOfUsersAtMonitoredLocations += 1;

                // Matches by user principal name ignoring case with a linear search per user; a
                // missing entry gives null, so the user has no methods and capability is parsed
                // from null.
                var userStrongAuthenticationData = usersStrongAuthenticationData?.FirstOrDefault(s => s.UserPrincipalName.EqualsCI(user.UserPrincipalName));
                var mfaMethodTypes = userStrongAuthenticationData?.StrongAuthenticationMethods ?? Array.Empty<string>();
                var emsMfaCapable = EmsSettingsHelper.ParseUserMfaCapable(userStrongAuthenticationData);
                var emsMfaMethods = mfaMethodTypes.Select(EmsSettingsHelper.ParseUserMfaMethodType);
                var emsMfaPreferredMethod = EmsSettingsHelper.ParseUserPreferredMfaMethod(userStrongAuthenticationData?.UserPreferredMethodForSecondaryAuthentication);
                var emsEntraAdLevel = _securityComplianceService.Value.GetUserEntraAdLevel(orgId, user.AccountId);
                // Decision order: security defaults give Enforced. Otherwise a group member with a
                // known Entra level gets EnforcedContionalAccessPolicy for P1 or P2. A member at
                // EntraIDFree gets the not-compliant free state only when that inclusion setting
                // is on. All other cases use the per-user state, or Disabled when that is null.
                // Example: rule on, user in group, level EntraIDFree, setting off, and the service
                // returns null, which gives Disabled.
                var emsMfaState = securityDefaultsEnabled
                    ? SecurityComplianceUserMfaState.Enforced
                    : mfaEnforcementWithConditionalAccessRuleEnabled
                      && mfaEnforcementEntraConditionalAccessRuleMembers
                          .Any(x => x.UserPrincipalName.EqualsCI(user.UserPrincipalName))
                      && emsEntraAdLevel.HasValue
                        ? (emsEntraAdLevel == SecurityComplianceUserEntraAdLevel.EntraIDP1
                           || emsEntraAdLevel == SecurityComplianceUserEntraAdLevel.EntraIDP2)
                            ? SecurityComplianceUserMfaState.EnforcedContionalAccessPolicy
                            : includeEntraIdFreeUsersInMfaConditionalAccessEnabled
                              && emsEntraAdLevel == SecurityComplianceUserEntraAdLevel.EntraIDFree
                                ? SecurityComplianceUserMfaState.EnforcedContionalAccessPolicyAzureFreeLicenseNotCompliant
                                : _securityComplianceService.Value.GetUserMfaState(orgId, user) ??
                                  SecurityComplianceUserMfaState.Disabled
                        : _securityComplianceService.Value.GetUserMfaState(orgId, user) ??
                          SecurityComplianceUserMfaState.Disabled;

                // emsMfaMethods is a deferred Select, so ParseUserMfaMethodType runs again each
                // time it is enumerated, both here and when the row is built.
                if (CheckIfUserNeedToBeIncludedInUsersMFAReport(azureSecuritySettings, includeAllUsers, emsMfaState,
                        emsMfaCapable, emsMfaMethods))
                {
                    result.UsersData.Add(new EMSReportUserMFAData()
                    {
                        AccountId = user.AccountId,
                        UserPrincipalName = user.UserPrincipalName,
                        MfaState = emsMfaState.GetDescription(),
                        MfaCapable = emsMfaCapable.GetDescription(),
                        MfaMethods = emsMfaMethods.Select(x => x.Name).ToArray(),
                        UserPreferredMfaMethod = emsMfaPreferredMethod?.Name,
                        EntraAdLevel = emsEntraAdLevel.HasValue ? emsEntraAdLevel.Value.GetDescription() : null
                    });
                }

                // Each counted user falls into exactly one of these two counters; any state other
                // than Disabled, including the free-license not-compliant state, adds to the
                // enabled count.
                if (emsMfaState == SecurityComplianceUserMfaState.Disabled)
                {
                    result.NumberOfUsersWithNonCompliantMfa += 1;
                }
                else
                {
                    result.NumberOfUsersWithMFAEnabled += 1;
                }
            }

            // Extra lookups are made only for users who got a report row, which keeps the settings
            // and role calls limited to listed accounts.
            if (result.UsersData.Count > 0)
            {
                //Get additional information about users
                var accountIds = result.UsersData.Select(x => x.AccountId).ToList();
                var selectedOrganizationUsers = organizationUsers.Where(x => accountIds.Contains(x.AccountId))
                    .ToList();
                var usersGeneralSettings = _organizationController.Value.GetUsersGeneralSettings(orgId, selectedOrganizationUsers, true).ToList();
                var usersO365Roles = _microsoftOnlineServiceController.Value.GetUsersO365RolesWithNotFound(orgId, accountIds.ToArray(), true);

                foreach (var user in result.UsersData)
                {
                    _taskManager.InterruptionPoint();

                    // With no settings entry, the name, phone, location and exclusion fields keep
                    // their default values.
                    var settingsUser = usersGeneralSettings.FirstOrDefault(x => x.AccountId == user.AccountId);
                    if (settingsUser != null)
                    {
                        user.FirstName = settingsUser.FirstName ?? string.Empty;
                        user.LastName = settingsUser.LastName ?? string.Empty;
                        user.MobileNumber = settingsUser.MobilePhone;
                        user.OfficeNumber = settingsUser.BusinessPhone;
                        user.Location = settingsUser.OrganizationLocationName;
                        user.ExcludeFromMFACompliance = settingsUser.ExcludeFromMFACompliance;
                        user.ExclusionReasonMFACompliance = settingsUser.ExclusionReasonMFACompliance;
                    }

                    // A role is attached only when an entry exists and its third item is false;
                    // otherwise AzureRoles stays unset.
                    var userRole = usersO365Roles.FirstOrDefault(x => x.Item1 == user.AccountId);
                    if (userRole is { Item3: false })
                    {
                        user.AzureRoles = [userRole.Item2.ToString()];
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Rethrown so that cancellation stops the task instead of being turned into an empty
            // report by the general handler below.
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Warning: GetStrongAuthenticationData for org id:{orgId}. Details: {ex}");
            // Rows and counts gathered before the failure are discarded, so callers never receive
            // a partly filled report.
            result = new EMSReportUsersMFAReportData();
        }
        finally
        {
            _taskManager.Write($"End GetStrongAuthenticationData for org id:{orgId}");
        }

        return result;
    }

    /// <summary>
    /// Rules are checked in order and the first match includes the user. With includeAllUsers every
    /// user is listed; otherwise Disabled and free-license not-compliant users are always listed,
    /// followed by the method-type check and the two capability options.
    /// </summary>
    private bool CheckIfUserNeedToBeIncludedInUsersMFAReport(OrganizationAzureSecuritySettings azureSecuritySettings, bool includeAllUsers,
        SecurityComplianceUserMfaState emsMfaState, SecurityComplianceUserMfaCapable emsMfaCapable,
        IEnumerable<SecurityComplianceMfaMethodType> emsMfaMethods)
    {
        // If the "MFA (Included in Compliance)" checkbox is checked, unconditionally add them to the MFA Monitoring Report.
        if (includeAllUsers)
        {
            return true;
        }

        //Non-Compliant
        if (emsMfaState == SecurityComplianceUserMfaState.Disabled)
        {
            return true;
        }

        //Non-Compliant Entra Id Free users in conditional mfa
        if (emsMfaState == SecurityComplianceUserMfaState.EnforcedContionalAccessPolicyAzureFreeLicenseNotCompliant)
        {
            return true;
        }

        //Users with incompatible strong authentication method type
        if (azureSecuritySettings.EmsSettingsEnforceStrongAuthTypeEnabled
            && !string.IsNullOrEmpty(azureSecuritySettings.EmsSettingsEnforceStrongAuthType)
            && emsMfaMethods != null && emsMfaMethods.Any())
        {
            // The setting is a comma-separated list of method ids, and each entry is trimmed so
            // that "1, 3" yields "1" and "3".
            var emsSettingsEnforceStrongAuthTypes = azureSecuritySettings.EmsSettingsEnforceStrongAuthType
                .Split(',').Select(x => x.Trim());

            // One disallowed method is enough. Example: the allowed list is "1, 3" and the user
            // has methods with ids 1 and 2; id 2 is missing, so the user is listed. Ids are
            // compared as invariant-culture strings, ignoring case.
            if (emsMfaMethods.Any(methodType => !emsSettingsEnforceStrongAuthTypes.Contains(methodType.Id.ToString(global::System.Globalization.CultureInfo.InvariantCulture)
                    , StringComparer.InvariantCultureIgnoreCase)))
            {
                return true;
            }
        }

        //It is included unconditionally if "Include MFA Capable users" box is checked and user is MFA Compliant.
        if (azureSecuritySettings.EmsSettingsIncludeMfaCapableUsersInReport && emsMfaCapable == SecurityComplianceUserMfaCapable.Capable)
        {
            return true;
        }
        //It is included unconditionally if "Include non-MFA capable" box is checked.
        if (azureSecuritySettings.EmsSettingsIncludeMfaNotCapableUsersInReport && emsMfaCapable == SecurityComplianceUserMfaCapable.NotCapable)
        {
            return true;
        }

        return false;
    }

    private UserStrongAuthentication[] GetUsersStrongAuthenticationData(int orgId)
    {
        // Starts empty so that a failed call returns an empty array and never null.
        UserStrongAuthentication[] result = [];

        try
        {
            result =
                _microsoftOnlineServiceController.Value.GetAADUsersStrongAuthenticationData(orgId, true);
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Warning: Getting UsersStrongAuthenticationData. ItemId:'{orgId}'. Details: {ex}");
        }
        return result;
    }

    /// <summary>
    /// Flattens one device bucket from every organization's data into a single list. Filters other
    /// than the three handled cases add nothing and produce a report of an empty list. Any
    /// exception, such as missing device data, is logged and null is returned.
    /// </summary>
    public byte[] GenerateDevicesReportForAdmin(List<EmsComplianceReportData> reportData, DevicesReportParametersTask deviceFilter)
    {
        byte[] result = null;
        try
        {
            var devicesForAdmin = new List<DeviceInfo>();
            foreach (var data in reportData)
            {
                switch (deviceFilter)
                {
                    case DevicesReportParametersTask.NOT_JOINED_TO_INTUNE:
                        devicesForAdmin.AddRange(data.DevicesReportData.DevicesIntuneNotJoined);
                        break;
                    case DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE:
                        devicesForAdmin.AddRange(data.DevicesReportData.DevicesIntuneNotCompliant);
                        break;
                    case DevicesReportParametersTask.NOT_JOINED_TO_AAD:
                        devicesForAdmin.AddRange(data.DevicesReportData.DevicesNotJoinedOfAzureAd);
                        break;
                }
            }

            return GenerateDevicesReport(devicesForAdmin, deviceFilter);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateDevicesReportForAdmin.");
        }

        return result;
    }

    /// <summary>
    /// Returns null when report generation throws, after logging the error.
    /// </summary>
    public byte[] GenerateDevicesReportForCustomer(List<DeviceInfo> devices, DevicesReportParametersTask deviceFilter)
    {
        byte[] result = null;
        try
        {
            return GenerateDevicesReport(devices, deviceFilter);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateDevicesReportForCustomer.");
        }

        return result;
    }

    /// <summary>
    /// Sorts by organization name and then device name. The sorted list is placed under the filter
    /// as the only key, and that filter is passed as the only selected type, so the spreadsheet
    /// shows just this one bucket.
    /// </summary>
    private byte[] GenerateDevicesReport(List<DeviceInfo> devices, DevicesReportParametersTask deviceFilter)
    {
        var joinedToAzureAd = devices.OrderBy(x => x.OrganizationName).ThenBy(x => x.Name).ToList();
        var deviceStatusFiltered = new DevicesStatusFiltered();
        deviceStatusFiltered.Devices.Add(deviceFilter, joinedToAzureAd);

        return _windowsAgentController.Value.GenerateDevicesReportExcelData(deviceStatusFiltered,
            [deviceFilter], false, true, true).ToArray();
    }

    /// <summary>
    /// Returns empty device data when no locations are monitored or when any step throws; only
    /// buckets named in includes can be filled.
    /// </summary>
    private EMSReportDevicesData GetDevicesReportData(int orgId, List<DevicesReportParametersTask> includes, OrganizationAzureSecuritySettings azureSecuritySettings)
    {
        _taskManager.Write($"Start GetDevicesReportData for org id:{orgId}");

        var result = new EMSReportDevicesData();
        try
        {
            if (azureSecuritySettings.EmsSettingsLocationsNone)
            {
                return result;
            }

            // The attempt counter lives outside the lambda so each retry can log its number,
            // starting from the second attempt.
            var attempt = 0;
            var maxAttempts = 3;
            var devices = Array.Empty<DeviceInfo>();
            global::TalleRex.Providers.Base.Common.Utils.RepeatingRunAttempts(maxAttempts, 60000, () =>
            {
                if (++attempt > 1)
                {
                    _taskManager.Write($"Attempt number: {attempt} to retrieve devices.");
                }
                // Each attempt overwrites devices, so only the result of the last run that
                // assigned it is used below.
                devices = _windowsAgentController.Value.GetDevicesPaged(orgId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, -1, null, true).Items;
            });

            var filteredDevices = new List<DeviceInfo>();
            foreach (var item in devices)
            {
                // Devices outside the monitored locations are ignored. Excluded devices inside
                // them are counted but kept out of the monitored set; for example, 10 devices in
                // location with 2 excluded gives Total 8 and Excluded 2.
                if (EmsSettingsHelper.CheckIfItemFitsEmsSettingsLocations(azureSecuritySettings, item.OrganizationLocationId))
                {
                    if (item.ExcludeFromIntuneCompliance)
                    {
                        result.NumberOfExcludedDevices++;
                    }
                    else
                    {
                        filteredDevices.Add(item);
                    }
                }
            }

            result.TotalNumberOfDevicesMonitored = filteredDevices.Count();
            var devicesStatusFiltered = _windowsAgentController.Value.GetDevicesStatusFiltered(
                filteredDevices, includes, new Version(), false);

            // Only the buckets present in the returned dictionary are copied; the rest keep the
            // defaults of a new EMSReportDevicesData.
            if (devicesStatusFiltered != null)
            {
                if (devicesStatusFiltered.Devices.ContainsKey(DevicesReportParametersTask.NOT_JOINED_TO_INTUNE))
                {
                    result.DevicesIntuneNotJoined = devicesStatusFiltered.Devices[DevicesReportParametersTask.NOT_JOINED_TO_INTUNE];
                }
                if (devicesStatusFiltered.Devices.ContainsKey(DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE))
                {
                    result.DevicesIntuneNotCompliant = devicesStatusFiltered.Devices[DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE];
                }
                if (devicesStatusFiltered.Devices.ContainsKey(DevicesReportParametersTask.NOT_JOINED_TO_AAD))
                {
                    result.DevicesNotJoinedOfAzureAd = devicesStatusFiltered.Devices[DevicesReportParametersTask.NOT_JOINED_TO_AAD];
                }
                if (devicesStatusFiltered.Devices.ContainsKey(DevicesReportParametersTask.JOINED_TO_AAD))
                {
                    result.DevicesJoinedToAzureAD = devicesStatusFiltered.Devices[DevicesReportParametersTask.JOINED_TO_AAD];
                }
                if (devicesStatusFiltered.Devices.ContainsKey(DevicesReportParametersTask.JOINED_TO_INTUNE))
                {
                    result.DevicesJoinedToIntune = devicesStatusFiltered.Devices[DevicesReportParametersTask.JOINED_TO_INTUNE];
                }
                if (devicesStatusFiltered.Devices.ContainsKey(DevicesReportParametersTask.COMPLIANT_IN_INTUNE))
                {
                    result.DevicesCompliantInIntune = devicesStatusFiltered.Devices[DevicesReportParametersTask.COMPLIANT_IN_INTUNE];
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Warning: GetDevicesReportData for org id:{orgId}. Details: {ex}");
            // Resets the result so that counts gathered before the failure are not returned.
            result = new EMSReportDevicesData();
        }
        finally
        {
            _taskManager.Write($"End GetDevicesReportData for org id:{orgId}");
        }

        return result;
    }
}
