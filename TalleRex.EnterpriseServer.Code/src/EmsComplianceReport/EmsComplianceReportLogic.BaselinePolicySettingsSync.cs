/*
 * Checks an organization's collected security settings against the values of a baseline policy,
 * one setting per method, and records the outcome of each check as a per-setting state record.
 * Each Sync method reads its current value from the report data, compares it with the baseline
 * value and passes the result to StoreBaselinePolicySettingState, which inserts a new record or
 * updates the matching one through the organization controller. Three of the checks (Azure AD
 * portal access, unified audit logging and user consent) try to change the tenant when the
 * baseline enables auto-remediation, and only then mark the setting as auto-remediated. A separate
 * async routine makes sure every compliance report header exists as a data column.
 */
using TalleRex.Base.Common;
using TalleRex.Base.Configuration;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Compares RestrictNonAdminUsers from the collected user settings with the baseline value
        /// and, when they differ and auto-remediation is enabled, pushes the baseline value through
        /// UpdateDirectoriesProperties before recording the result.
        /// </summary>
        private void SyncBaselinePolicySettingRestrictAccessToAzureADPortal(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var settingsMdmApp = reportData.EmsComplianceReportAdditionalData?.UserSettings;
                // When this data block is absent the method only logs and returns, so any state
                // record left by an earlier run stays exactly as it was.
                if (settingsMdmApp == null)
                {
                    _taskManager.Write($"No data for setting:'{SecurityComplianceBaselinePolicySetting.RestrictAccessToAzureADPortal.GetDescription()}'.");
                    return;
                }

                var currentValue = settingsMdmApp.RestrictNonAdminUsers;
                var expectedVal = baselinePolicySettings.BaselineRestrictAccessToAzureADPortal;
                var isMatch = currentValue == expectedVal;

                bool isAutoRemed = false;
                // A true result from the update counts as success without reading the setting
                // back; a false result or an exception leaves isMatch false and only writes a
                // warning.
                if (!isMatch && baselinePolicySettings.BaselineAutoRemediateEnabled)
                {
                    try
                    {   
                        var result = _microsoftOnlineServiceController.Value.UpdateDirectoriesProperties(reportData.Organization.Id, new DirectoriesPropertiesUpdateModel { RestrictNonAdminUsers  = expectedVal }, true);
                        if (result)
                        {
                            isMatch = true;
                            isAutoRemed = true;
                        }
                        else
                        {
                            _taskManager.WriteWarning($"Warning: Auto-Remediation setting:'{SecurityComplianceBaselinePolicySetting.RestrictAccessToAzureADPortal.GetDescription()}' returned false for org id:{reportData.Organization.Id}. Update may have failed silently or policy is not applicable.");
                        }
                    }
                    catch (Exception exAuto)
                    {
                        _taskManager.WriteWarning($"Warning: Auto-Remediation setting:'{SecurityComplianceBaselinePolicySetting.RestrictAccessToAzureADPortal.GetDescription()}' for org id:{reportData.Organization.Id}. Details: {exAuto}");
                    }
                }

                // Uses the short overload, so the stored CurrentValue and ExpectedValue are
                // overwritten with null.
                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.RestrictAccessToAzureADPortal
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: isAutoRemed
                );
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and not rethrown, so an exception in one setting
                // does not leave this method; no state is stored in that case.
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingRestrictAccessToAzureADPortal for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// A report-only check: it compares RequireMultiFactorAuth from the device registration
        /// policy with the baseline and never tries to change the tenant.
        /// </summary>
        private void SyncBaselinePolicySettingRequireMfaAuthToJoinDevices(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var settingsMdmApp = reportData.EmsComplianceReportAdditionalData?.DeviceRegistrationServicePolicy;
                // Missing policy data means nothing is stored for this run and the earlier record
                // is kept.
                if (settingsMdmApp == null)
                {
                    _taskManager.Write($"No data for setting:'{SecurityComplianceBaselinePolicySetting.RequireMfaAuthToJoinDevices.GetDescription()}'.");
                    return;
                }

                var currentValue = settingsMdmApp.RequireMultiFactorAuth;
                var expectedVal = baselinePolicySettings.BaselineRequireMfaAuthToJoinDevices;
                var isMatch = currentValue == expectedVal;

                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.RequireMfaAuthToJoinDevices
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: false
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingRequireMfaAuthToJoinDevices for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// Compares the tenant's Azure AD license value with the baseline text, accepting either
        /// the enum member name or its description.
        /// </summary>
        private void SyncBaselinePolicySettingAzureAdLicense(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var settingsMdmApp = reportData.EmsComplianceReportAdditionalData?.AzureADLicense;
                if (settingsMdmApp == null)
                {
                    _taskManager.Write($"No data for setting:'{SecurityComplianceBaselinePolicySetting.AzureAdLicense.GetDescription()}'.");
                    return;
                }

                // The null check above guarantees the nullable value is present before Value is
                // read.
                var currentValue = reportData.EmsComplianceReportAdditionalData.AzureADLicense.Value;
                // A null baseline becomes an empty string so the Trim calls below cannot throw.
                var expectedVal = baselinePolicySettings.BaselineAzureAdLicense ?? string.Empty;
                // Both sides are trimmed and compared ignoring case, so a baseline written as the
                // member name in lower case with a trailing space still matches.
                var isMatch = string.Equals(currentValue.ToString().Trim(), expectedVal.Trim(), StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(currentValue.GetDescription().Trim(), expectedVal.Trim(), StringComparison.InvariantCultureIgnoreCase);

                // The description form is stored as the current value and the baseline text as
                // written is stored as the expected value, whichever form produced the match.
                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.AzureAdLicense
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: false
                    , currentValue: currentValue.GetDescription()
                    , expectedValue: expectedVal
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingAzureAdLicense for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// No null check is made on AzureSecuritySettings here; the helper derives the current
        /// flag, and any exception it raises ends in the catch below without storing state.
        /// </summary>
        private void SyncBaselinePolicySettingBlockLegacyAuthenticationEnabled(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var settingsEma = reportData.AzureSecuritySettings;

                var currentValue = EmsSettingsHelper.EmsSettingsBlockLegacyAuthenticationEnabled(settingsEma);
                var expectedVal = baselinePolicySettings.BaselineBlockLegacyAuthenticationEnabled;
                var isMatch = currentValue == expectedVal;

                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.BlockLegacyAuthenticationEnabled
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: false
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingBlockLegacyAuthenticationEnabled for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        private void SyncBaselinePolicySettingSpamFilteringEnabled(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                // A null Microsoft365SecuritySettings throws a NullReferenceException here, which
                // the catch turns into a warning with no state stored.
                var currentValue = reportData.Microsoft365SecuritySettings.SpamFilteringEnabled;
                var expectedVal = baselinePolicySettings.BaselineSpamFilteringEnabled;
                var isMatch = currentValue == expectedVal;

                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.SpamFilteringEnabled
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: false
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingSpamFilteringEnabled for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }



        /// <summary>
        /// Compares the Intune MDM user scope with the baseline scope text, parsed into the enum.
        /// </summary>
        private void SyncBaselinePolicySettingIntuneMdmUserScope(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            var settingsMdmApp = reportData.EmsComplianceReportAdditionalData?.MdmApplicationMicrosoftIntune;
            // This return happens before the try block and writes no log line, unlike the other
            // checks.
            if (settingsMdmApp == null)
            {
                return;
            }

            try
            {
                var currentValue = reportData.EmsComplianceReportAdditionalData.MdmApplicationMicrosoftIntune.MdmUserScope;

                // All is the fallback expected scope when the baseline text is null or names no
                // member of the enum.
                var expectedVal = MdmApplicationUserScope.All;
                // Parsing ignores case, so a baseline of "all" yields All.
                if (Enum.TryParse<MdmApplicationUserScope>(baselinePolicySettings.BaselineIntuneMdmUserScope, true, out var parsedVal))
                {
                    expectedVal = parsedVal;
                }

                var isMatch = currentValue == expectedVal;

                // The current value is stored as a description and the expected value as the enum
                // name, so the two strings may differ in form even when isMatch is true.
                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.MicrosoftIntuneMdmUserScope
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: false
                    , currentValue: currentValue.GetDescription()
                    , expectedValue: expectedVal.ToString()
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingIntuneMdmUserScope for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        private void SyncBaselinePolicySettingUnifiedAuditLogEnabled(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                // Holds the Exchange Online admin audit log configuration used by both parts of
                // this check.
                var settingsMdmApp = reportData.EmsComplianceReportAdditionalData?.ExchangeOnlineAdminAuditLogConfig;

                if (settingsMdmApp == null)
                {
                    _taskManager.Write($"No data for setting:'{SecurityComplianceBaselinePolicySetting.UnifiedAuditLogEnabled.GetDescription()}'.");
                    return;
                }

                var currentValue = settingsMdmApp.UnifiedAuditLogIngestionEnabled;
                // A missing age limit counts as 0 days, so any positive baseline minimum then
                // fails.
                var currentMinDays = settingsMdmApp.AdminAuditLogAgeLimit?.Days ?? 0;
                var currentValueStr = $"{(currentValue ? "Yes" : "No")} ({currentMinDays} days)";

                var expectedVal = baselinePolicySettings.BaselineUnifiedAuditLogEnabled;
                var expectedMinDays = baselinePolicySettings.BaselineUnifiedAuditLogMinimumDays;
                var expectedValueStr = $"{(expectedVal ? "Yes" : "No")} ({expectedMinDays} days)";
                // The flag must be equal and the retention must reach the minimum; for example
                // current "Yes (90 days)" against expected "Yes (180 days)" gives false because 90
                // < 180.
                var isMatch = (currentValue == expectedVal) && !(currentMinDays < expectedMinDays);

                bool isAutoRemed = false;
                // Remediation runs only when the boolean itself differs; a shortfall in days alone
                // never triggers an update.
                if (!isMatch && baselinePolicySettings.BaselineAutoRemediateEnabled && (currentValue != expectedVal))
                {
                    try
                    {
                        // Currently, only the Unified Audit Log Ingestion is auto-remediated.
                        // The Audit Log Retention (Min Days) cannot be checked or configured via PowerShell
                        // if the environment lacks Global Admin (Exchange Admin) or Security & Compliance Premium Licensing.
                        // (This feature has the required days specified to generate the report, but 
                        // for the purpose of auto-remediation and Partner Admin operations, only the boolean value is modified.)
                        _exchangeOnlineController.Value.UpdateAdminAuditLogConfig(
                            reportData.Organization.Id,
                            new ExchangeOnlineAdminAuditLogConfig { UnifiedAuditLogIngestionEnabled = expectedVal }, true);

                        // The configuration is read back to confirm that the update took effect,
                        // rather than trusting the update call.
                        var verifiedSettings = _exchangeOnlineController.Value.GetAdminAuditLogConfig(reportData.Organization.Id, true);
                        // A null read-back writes neither this warning nor a match.
                        if (verifiedSettings != null && verifiedSettings.UnifiedAuditLogIngestionEnabled != expectedVal)
                        {
                            _taskManager.WriteWarning($"Auto-remediation is not working for the setting: '{SecurityComplianceBaselinePolicySetting.UnifiedAuditLogEnabled.GetDescription()}' and org id: {reportData.Organization.Id}. You probably don't have the required permissions to do that.");
                        }

                        if (verifiedSettings != null)
                        {
                            // The days check still uses the reading taken before the update, so a
                            // tenant below the minimum stays a mismatch even after the flag has
                            // been switched.
                            if (verifiedSettings.UnifiedAuditLogIngestionEnabled == expectedVal && currentMinDays >= expectedMinDays)
                            {
                                isMatch = true;
                                isAutoRemed = true;
                            }
                        }

                    }
                    catch (Exception exAuto)
                    {
                        _taskManager.WriteWarning($"Warning: Auto-Remediation setting:'{SecurityComplianceBaselinePolicySetting.UnifiedAuditLogEnabled.GetDescription()}' for org id:{reportData.Organization.Id}. Details: {exAuto}");
                    }
                }

                // currentValueStr was built before remediation, so a remediated record still shows
                // the pre-update flag as its current value.
                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.UnifiedAuditLogEnabled
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: isAutoRemed
                    , currentValue: currentValueStr
                    , expectedValue: expectedValueStr
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingUnifiedAuditLogEnabled for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }



        private void SyncBaselinePolicySettingUserConsentSettings(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                // The authorization policy supplies the tenant's user consent setting.
                var authPolicy = reportData.EmsComplianceReportAdditionalData?.AuthorizationPolicy;

                if (authPolicy == null)
                {
                    _taskManager.Write($"No data for setting:'{SecurityComplianceBaselinePolicySetting.UserConsentSettings.GetDescription()}'.");
                    return;
                }

                var currentEnumValue = authPolicy.UserConsent;
                var currentValueStr = currentEnumValue.GetDescription();

                var expectedVal = baselinePolicySettings.BaselineUserConsentSettings;
                var expectedValueStr = expectedVal.GetDescription();

                // The match is decided on the enum values; the description strings above are only
                // stored for display.
                var isMatch = (currentEnumValue == expectedVal);

                bool isAutoRemed = false;
                if (!isMatch && baselinePolicySettings.BaselineAutoRemediateEnabled)
                {
                    try
                    {
                        // The policy is then read back to confirm the change, because this update
                        // call returns nothing that is checked.
                        _microsoftOnlineServiceController.Value.UpdateAuthorizationPolicyUserConsent(
                            reportData.Organization.Id,
                            expectedVal,
                            false);

                        var verifiedPolicy = _microsoftOnlineServiceController.Value.GetAuthorizationPolicy(reportData.Organization.Id, true);
                        if (verifiedPolicy == null)
                        {
                            _taskManager.WriteWarning($"Auto-remediation could not verify update for setting: '{SecurityComplianceBaselinePolicySetting.UserConsentSettings.GetDescription()}' and org id: {reportData.Organization.Id}. Failed to retrieve updated policy.");
                            // This return leaves the whole method, so no state is stored for this
                            // setting on this run.
                            return;
                        }

                        // Only a read-back equal to the baseline value counts as remediated; any
                        // other value keeps the mismatch.
                        bool isNewValid = verifiedPolicy.UserConsent == expectedVal;

                        if (isNewValid)
                        {
                            isMatch = true;
                            isAutoRemed = true;
                        }
                        else
                        {
                            _taskManager.WriteWarning($"Auto-remediation is not working for the setting: '{SecurityComplianceBaselinePolicySetting.UserConsentSettings.GetDescription()}' and org id: {reportData.Organization.Id}. You probably don't have the required permissions to update that.");
                        }
                    }
                    catch (Exception exAuto)
                    {
                        // An exception during remediation still lets the unremediated result be
                        // stored below.
                        _taskManager.WriteWarning($"Warning: Auto-Remediation setting:'{SecurityComplianceBaselinePolicySetting.UserConsentSettings.GetDescription()}' for org id:{reportData.Organization.Id}. Details: {exAuto}");
                    }
                }

                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.UserConsentSettings
                    , existingSettings
                    , isMatch: isMatch
                    , isAutoRemediation: isAutoRemed
                    , currentValue: currentValueStr
                    , expectedValue: expectedValueStr
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingUserConsentSettings for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// Decides the Standard Protection state in order: license, baseline value, current value,
        /// then the detailed configuration.
        /// </summary>
        private void SyncBaselinePolicySettingStandardProtectionEnabled(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                // The license is checked against the organization's package, not read from the
                // report data.
                var hasLicense = _exchangeOnlineController.Value.Microsoft365SecurityStandardProtectionPolicyLicenseExists(reportData.Organization.PackageId);
                if (!hasLicense)
                {
                    // Without the license the setting counts as a match, and null current and
                    // expected values are stored.
                    StoreBaselinePolicySettingState(reportData.Organization.Id
                        , SecurityComplianceBaselinePolicySetting.StandardProtectionEnabled
                        , existingSettings
                        , isMatch: true
                        , isAutoRemediation: false
                    );
                    return;
                }

                var currentValueBool = reportData.Microsoft365SecuritySettings.StandardProtectionEnabled;
                var currentValueStr = currentValueBool ? "Yes" : "No";

                var expectedValBool = baselinePolicySettings.BaselineStandardProtectionEnabled;
                var expectedValueStr = expectedValBool ? "Yes" : "No";

                // When the baseline does not require Standard Protection, the setting matches
                // whatever the tenant has.
                if (!expectedValBool)
                {
                    StoreBaselinePolicySettingState(reportData.Organization.Id,
                        SecurityComplianceBaselinePolicySetting.StandardProtectionEnabled,
                        existingSettings,
                        isMatch: true,
                        isAutoRemediation: false,
                        currentValue: currentValueStr,
                        expectedValue: expectedValueStr
                    );
                    return;
                }

                // The baseline requires it but it is off, so the result is a mismatch and the
                // detailed data is not consulted.
                if (!currentValueBool)
                {
                    StoreBaselinePolicySettingState(reportData.Organization.Id,
                        SecurityComplianceBaselinePolicySetting.StandardProtectionEnabled,
                        existingSettings,
                        isMatch: false,
                        isAutoRemediation: false,
                        currentValue: currentValueStr,
                        expectedValue: expectedValueStr
                    );
                    return;
                }

                var stpData = reportData.EmsComplianceReportAdditionalData?.StandardProtectionData;

                // Both sides are on but the configuration could not be read, so the earlier record
                // is kept unchanged and only a warning is written.
                if (stpData == null)
                {
                    _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingStandardProtectionEnabled for org id:{reportData.Organization.Id}. The Standard Protection configuration in Microsoft 365 could not be read, the state is not changed.");
                    return;
                }

                var isConfiguredCorrectly = stpData.IsConfigured;

                // IsConfigured alone decides the match; a misconfigured tenant is stored as
                // "Misconfigured" against "Configured" instead of the Yes/No strings.
                StoreBaselinePolicySettingState(reportData.Organization.Id
                    , SecurityComplianceBaselinePolicySetting.StandardProtectionEnabled
                    , existingSettings
                    , isMatch: isConfiguredCorrectly
                    , isAutoRemediation: false
                    , currentValue: isConfiguredCorrectly ? currentValueStr : "Misconfigured"
                    , expectedValue: isConfiguredCorrectly ? expectedValueStr : "Configured"
                );
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingStandardProtectionEnabled for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }
        #region Private Methods

        /// <summary>
        /// Convenience overload for checks with no display values; it passes null for both strings,
        /// which then replace any values stored earlier.
        /// </summary>
        private void StoreBaselinePolicySettingState(int itemId, SecurityComplianceBaselinePolicySetting setting, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, bool isMatch, bool isAutoRemediation)
        {
            StoreBaselinePolicySettingState(itemId, setting, existingSettings, isMatch, isAutoRemediation, null, null);
        }

        /// <summary>
        /// Inserts or updates the state record for one setting and tracks when a setting last
        /// became compliant.
        /// </summary>
        private void StoreBaselinePolicySettingState(int itemId, SecurityComplianceBaselinePolicySetting setting, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, bool isMatch, bool isAutoRemediation, string currentValue, string expectedValue)
        {
            // The lookup is by SettingId alone and takes the first hit; itemId is only written to
            // new records, never compared.
            var existingSetting = existingSettings.FirstOrDefault(x => x.SettingId == setting);

            if (existingSetting == null)
            {
                // Add new setting state
                existingSetting = new SecurityComplianceBaselinePolicySettingState
                {
                    ItemId = itemId,
                    SettingId = setting,
                    IsMatch = isMatch,
                    IsAutoRemediation = isAutoRemediation,
                    UpdatedDate = DateTime.Now,
                    CurrentValue = currentValue,
                    ExpectedValue = expectedValue
                };

                // A new record gets a resolve date only when auto-remediation produced the match;
                // a plain first-time match leaves it unset.
                if (isMatch && isAutoRemediation)
                {
                    existingSetting.LastResolveDate = DateTime.Now;
                }

                // New records are added and the method returns, so the update path below never
                // runs for them.
                _organizationController.Value.AddSecurityComplianceBaselinePolicySettingState(existingSetting);
                return;
            }

            // Update existing setting state
            if ((!existingSetting.IsMatch && isMatch) || (isMatch && isAutoRemediation))
            {
                // Previously it was out of compliance, but now it is in compliance
                existingSetting.IsAutoRemediation = isAutoRemediation;
                // The date also moves forward on every auto-remediated match, even if the record
                // already matched; IsAutoRemediation changes only in this branch, so a match that
                // stays a match without remediation keeps its earlier flag.
                existingSetting.LastResolveDate = DateTime.Now;
            }
            
            // These fields are always overwritten, including with null values; LastResolveDate is
            // never cleared when a setting falls out of compliance.
            existingSetting.IsMatch = isMatch;
            existingSetting.UpdatedDate = DateTime.Now;
            existingSetting.CurrentValue = currentValue;
            existingSetting.ExpectedValue = expectedValue;

            // The updated record is saved in place through the organization controller.
            _organizationController.Value.UpdateSecurityComplianceBaselinePolicySettingState(existingSetting);
        }

        #endregion Private Methods

        #region Column Synchronization Methods
        /// <summary>
        /// Makes sure each compliance report header has a matching data column, creating only the
        /// missing ones and never changing or deactivating existing columns.
        /// </summary>
        private async Task SyncSecurityComplianceDataColumns()
        {
            _taskManager.Write("Start SyncSecurityComplianceDataColumns");
            try
            {
                var headers = GetEmsComplianceReportHeaders(true);
                _taskManager.Write($"Total columns count: {headers.Count}");

                // The existing columns are fetched once, before the loop, and are not refreshed
                // after each insert.
                var currentColumns = await _userController.Value.GetAllSecurityComplianceDataColumns();

                foreach (var header in headers)
                {
                    // Called once per header, before that header is checked.
                    _taskManager.InterruptionPoint();

                    try
                    {
                        // Names are compared after trimming and ignoring case under the current
                        // culture, so the header "Spam Filtering " finds an existing "spam
                        // filtering"; a column with a null Name throws here and is handled by the
                        // per-header catch.
                        bool exists = currentColumns.FirstOrDefault(c =>
                            string.Equals(header.Trim(), c.Name.Trim(), StringComparison.CurrentCultureIgnoreCase)) != null;

                        if (!exists)
                        {
                            // New columns take the header text without trimming, are active, and
                            // have no descriptions.
                            var _newColumn = new SecurityComplianceDataColumn()
                            {
                                Name = header,
                                ShortDescription = null,
                                LongDescription = null,
                                IsActive = true
                            };
                            await _userController.Value.AddSecurityComplianceDataColumn(_newColumn);
                            _taskManager.Write("Created SecurityComplianceDataColumn: " + header);
                        }
                        else
                        {
                            _taskManager.Write("SecurityComplianceDataColumn already exists: " + header);
                        }
                    }
                    catch (Exception exHeader)
                    {
                        // A failure on one header is logged and the loop moves on to the next one.
                        _taskManager.WriteWarning($"Warning: processing SecurityComplianceDataColumn: {header}. Details: {exHeader}");
                    }
                }

                // This count is the number of headers, not the number processed successfully.
                _taskManager.Write($"Total headers processed: {headers.Count}");
            }
            catch (Exception ex)
            {
                // Failures outside the loop, such as getting the headers or the existing columns,
                // are logged as errors and not rethrown.
                _taskManager.WriteError(ex, "Error on SyncSecurityComplianceDataColumns");
            }
            finally
            {
                // The end marker is written whether or not an error occurred.
                _taskManager.Write($"End SyncSecurityComplianceDataColumns");
            }
        }
        #endregion
    }
}
