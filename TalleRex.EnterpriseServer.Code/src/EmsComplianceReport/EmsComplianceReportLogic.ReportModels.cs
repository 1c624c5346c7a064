/*
 * Writes the admin form of the EMS compliance report into stored column values per organization,
 * and defines fixed column positions for the report's shared, customer and admin layouts. The sync
 * first builds the admin header list and a lookup from stored column names to column IDs. It then
 * prepares and sorts one report row per organization and pairs each header with the value at the
 * same position. Each pair either creates a stored value or overwrites the existing one, and a
 * history record is added only when the text really changed. Failures are logged as warnings per
 * column and per organization, so one bad entry does not stop the rest of the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.HostedSolution;
using TalleRex.Templates;
using DocumentFormat.OpenXml;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Groups fixed column positions by report layout. BaseReport positions are shared by both
        /// layouts, while the customer and admin classes hold positions that differ between them.
        /// Not every position has a constant, so gaps such as 23, 37 or 40 are expected.
        /// </summary>
        private static class EmsComplianceReportColumnIndexes
        {
            public static class BaseReport
            {
                public const int MonitoredLocations = 6;
                public const int MicrosoftDefenderSecureScoreAverage = 7;
                public const int MicrosoftDefenderIdentitySecureScoreAverage = 8;
                public const int MicrosoftDefenderUnresolvedIncidentsCount = 9;
                public const int UnresolvedSecurityRecommendationsCount = 10;
                public const int SendReportToCustomerEmails = 11;
                public const int SendReportToOfficerEmails= 12;
                public const int EnforceMfaWithConditionalAccessRuleEnabled = 13;
                public const int EnforceMfaWithConditionalAccessRuleLocations = 14;
                public const int EnforceMfaForEntraIdFreeUsers = 15;
                public const int IncludeEntraIdFreeUsersInMfaConditionalAccess = 16;
                public const int EnforceMfaForEntraIdGuestUsers = 17;
                public const int MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyState = 18;
                public const int BlockLegacyAuthenticationEnabled = 19;
                public const int BlockLegacyAuthenticationLocations = 20;
                public const int RiskyUserPoliciesConfigured = 21;
                public const int RiskySignInPoliciesConfigured = 22;
                public const int EnforceStrongAuthTypes = 24;
                public const int O365ModernAuthenticationEnabled = 25;
                public const int O365DirectSendEnabled = 26;
                public const int MDMApplicationMicrosoftIntuneMdmUserScope = 27;
                public const int MDMApplicationMicrosoftIntuneMamUserScope = 28;
                public const int TotalNumberOfDevicesMonitored = 29;
                public const int PercentageOfDevicesJoinedToAzureAD = 30;
                public const int PercentageOfDevicesJoinedToIntune = 31;
                public const int PercentageOfDevicesCompliantInIntune = 32;
                public const int NumberOfOfDevicesConfiguredInIntune = 33;
                public const int NumberOfExcludedDevices = 34;
                public const int NumberOfUsersAtMonitoredLocations = 35;
                public const int PercentageOfUsersWithMFAEnabled = 36;
                public const int NumberOfExcludedUsersFromMFAMonitoring = 38;
                public const int DRSPUsersMayJoinDevicesToAzureAd = 39;
                public const int DRSPRequireMultiFactorAuthToJoinDevices = 41;
                public const int DRSPAdditionalAdminsOnAllAzureADJoinedDevices = 43;
                public const int ESRUsersMaySyncSettingsAndAppDataAcrossDevices = 44;
                public const int AppleEnrollmentMDMPushCertificateStatus = 49;
                public const int IntuneAppleVppTokensStateTotalTokens = 53;
                public const int IntuneAppleVppTokensStateAllActive = 54;
                public const int IntuneAppleVppTokensStateEarliestExpiration = 55;
                public const int IntuneAppleVppTokensStateLastUpdated = 56;
                public const int SelfServicePasswordResetEnabled = 57;
                public const int UsersCanRegisterApplications = 58;
                public const int UserConsentSettings = 59;
                public const int RestrictAccessToAzureADAdministrationPortal = 60;
                public const int LinkedInAccountConnections = 61; 
                public const int GuestUserAccessRestrictions = 62;
                public const int CollaborationRestrictions = 68;
                public const int UsernameHint = 71;
                public const int SignInPageText = 72;
                public const int DiagnosticSettingsMonitoringEnabled = 80;
                public const int ConnectWiseAutoTicketCreationForIncidentsDisabled = 85;
                public const int ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled = 92;
                public const int ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled = 95;
            }
            /// <summary>
            /// Positions specific to the customer layout, covering Safe Links, Microsoft-managed
            /// policy states, audit log settings, Autopilot profiles and Standard Protection.
            /// </summary>
            public static class CustomerReport
            {
                public const int SafeLinksEnabled = 96;
                public const int SafeLinksDomains = 97;
                public const int SafeLinksDoNotRewriteUrls = 98;
                public const int SafeLinksStatus = 99;
                public const int MicrosoftManagedBlockLegacyAuthenticationPolicyState = 105;
                public const int MicrosoftManagedBlockDeviceCodeFlowPolicyState = 106;
                public const int MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyState = 107;
                public const int MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyState = 108;
                public const int UnifiedAuditLogEnabled = 109;
                public const int AdminAuditLogRetentionLimit = 110;
                public const int WindowsAutopilotProfilesCount = 111;
                public const int StandardProtectionEnabled = 115;
                public const int StandardProtectionTargetedUsersToProtect = 116;
                public const int StandardProtectionTargetedDomainsToProtect = 117;
                public const int StandardProtectionExcludedSenders = 118;
                public const int StandardProtectionExcludedDomains = 119;
                public const int StandardProtectionStatus = 120;
            }
            /// <summary>
            /// Each admin position is the matching CustomerReport position plus five. For example,
            /// SafeLinksEnabled 96 becomes 101 and StandardProtectionStatus 120 becomes 125, so the
            /// two layouts stay in step by a fixed offset in this range.
            /// </summary>
            public static class AdminReport
            {
                public const int SafeLinksEnabled = 101;
                public const int SafeLinksDomains = 102;
                public const int SafeLinksDoNotRewriteUrls = 103;
                public const int SafeLinksStatus = 104;
                public const int MicrosoftManagedBlockLegacyAuthenticationPolicyState = 110;
                public const int MicrosoftManagedBlockDeviceCodeFlowPolicyState = 111;
                public const int MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyState = 112;
                public const int MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyState = 113;
                public const int UnifiedAuditLogEnabled = 114;
                public const int AdminAuditLogRetentionLimit = 115;
                public const int WindowsAutopilotProfilesCount = 116;
                public const int StandardProtectionEnabled = 120;
                public const int StandardProtectionTargetedUsersToProtect = 121;
                public const int StandardProtectionTargetedDomainsToProtect = 122;
                public const int StandardProtectionExcludedSenders = 123;
                public const int StandardProtectionExcludedDomains = 124;
                public const int StandardProtectionStatus = 125;
            }
        }

        /// <summary>
        /// Syncs security compliance data column values for the organizations in the report data.
        /// </summary>
        private async Task SyncSecurityComplianceDataColumnsValues(List<EmsComplianceReportData> emsComplianceReportData)
        {
            _taskManager.Write("Start SyncSecurityComplianceDataColumnsValues");
            // The outer catch handles setup failures and ends the whole run. These include a
            // failed column load, or two column names that differ only by case or surrounding
            // spaces, which makes ToDictionary throw. The finally block writes the end marker in
            // every case, including the early return below.
            try
            {
                // Admin headers are required here because values are fetched with isAdminReport:
                // true below and matched to headers only by position. Mixing the two layouts would
                // write values under the wrong column names.
                var headers = GetEmsComplianceReportHeaders(isAdminReport: true);
                _taskManager.Write($"Total columns count: {headers.Count}");
                
                // Column definitions must already exist; this method only writes values for them
                // and never creates columns.
                var allSecurityComplianceDataColumnAdditions = await _userController.Value.GetAllSecurityComplianceDataColumns().ConfigureAwait(false);
                // With no definitions there is nothing to match headers against, so the method
                // returns before preparing any report rows.
                if(allSecurityComplianceDataColumnAdditions.Length == 0)
                {
                    _taskManager.WriteWarning($"No SecurityComplianceDataColumns found in the database. Please run SyncSecurityComplianceDataColumns first.");
                    return;
                }
                // Create dictionary for fast lookup: column name -> column ID
                var columnIdLookup = allSecurityComplianceDataColumnAdditions.ToDictionary(
                    c => c.Name.Trim(),
                    c => c.Id,
                    StringComparer.CurrentCultureIgnoreCase);

                // Sorting by customer username, then organization name, only fixes the processing
                // and log order. Each organization's values are written independently, so the
                // order does not change what is stored.
                var reportData = PrepareEmsComplianceReportExcelData(emsComplianceReportData)
                    .OrderBy(c => c.CustomerUsername)
                    .ThenBy(c => c.OrganizationName)
                    .ToList();

                foreach (var r in reportData)
                {
                    _taskManager.InterruptionPoint();
                    // If building one organization's values fails, the failure is logged as a
                    // warning and the loop continues with the next organization.
                    try
                    {
                        _taskManager.Write($"Processing organization: {r.OrganizationName} (ID: {r.OrganizationId})");

                        // Values line up with headers by index. Pairing stops at the shorter list:
                        // with 126 headers and 120 values, only the first 120 headers are written
                        // and the rest are left as they were.
                        var dataValues = GetEmsComplianceReportDataValues(r, isAdminReport: true);

                        // Process each header-value pair
                        for (int i = 0; i < headers.Count && i < dataValues.Count; i++)
                        {
                            _taskManager.InterruptionPoint();
                            try
                            {
                                // The header is trimmed to match the trimmed lookup keys, and the
                                // lookup ignores case, so " Safe Links " and "safe links" resolve
                                // to the same column.
                                var headerName = headers[i].Trim();
                                // A null value is stored as an empty string, so a column that
                                // loses its value is cleared rather than skipped.
                                var value = dataValues[i] ?? string.Empty;
                                // Look up column ID from dictionary
                                if (!columnIdLookup.TryGetValue(headerName, out var columnId))
                                {
                                    // A header with no stored column is skipped for this
                                    // organization only; the other columns still sync.
                                    _taskManager.WriteWarning($"Column not found for header: {headerName}");
                                    continue;
                                }
                                // Each header makes its own read by organization ID and column ID,
                                // so the number of round trips is organizations times columns.
                                var columnValue = await _userController.Value.GetSecurityComplianceDataColumnValue(r.OrganizationId, columnId).ConfigureAwait(false);
                                // A null result means this organization has no stored value for
                                // the column yet.
                                if (columnValue == null)
                                {
                                    // Create new entry
                                    var newData = new SecurityComplianceDataColumnValue
                                    {
                                        ItemId = r.OrganizationId,
                                        ColumnId = columnId,
                                        Value = value,
                                    };
                                    // A newly created value gets no history record, because
                                    // history only tracks changes to existing values.
                                    await _userController.Value.AddSecurityComplianceDataColumnValue(newData).ConfigureAwait(false);
                                    _taskManager.Write($"Created column value '{headerName}' for org {r.OrganizationId}: '{value}'.");
                                    continue;
                                }

                                // The old text is captured before it is overwritten so it can be
                                // recorded in history.
                                string oldValue = columnValue.Value;
                                columnValue.Value = value;
                                // The update is written even when the text is unchanged; only the
                                // history step below depends on a difference.
                                await _userController.Value.UpdateSecurityComplianceDataColumnValue(columnValue).ConfigureAwait(false);

                                // Log history when value actually changes
                                if (!string.Equals(oldValue, value, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // The comparison ignores case under the current culture.
                                    // Replacing "Enabled" with "enabled" is stored but leaves no
                                    // history entry, while replacing "Yes" with "" adds one.
                                    var history = new SecurityComplianceDataColumnValueHistory
                                    {
                                        ItemId = r.OrganizationId,
                                        ColumnId = columnId,
                                        OldValue = oldValue,
                                        NewValue = value,
                                    };
                                    // History is added after the update. If this call fails, the
                                    // new value is already stored without a history entry, and the
                                    // column catch logs a warning.
                                    await _userController.Value.AddSecurityComplianceDataColumnValueHistory(history).ConfigureAwait(false);

                                    _taskManager.Write($"Updated column '{headerName}' for org {r.OrganizationId}: '{oldValue}' -> '{value}'");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs the untrimmed header text, then the loop moves on to the
                                // next column.
                                _taskManager.WriteWarning($"Warning: Processing column value for header: {headers[i]}, org: {r.OrganizationId}. Details: {ex}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning($"Warning: Processing organization: {r.OrganizationName} (ID: {r.OrganizationId}). Details: {ex}");
                    }
                }

                // Counts every prepared row, including organizations whose processing ended with a
                // warning.
                _taskManager.Write($"Total organizations processed: {reportData.Count}");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on SyncSecurityComplianceDataColumnsValues");
            }
            finally
            {
                _taskManager.Write("End SyncSecurityComplianceDataColumnsValues");
            }
        }
    }
}
