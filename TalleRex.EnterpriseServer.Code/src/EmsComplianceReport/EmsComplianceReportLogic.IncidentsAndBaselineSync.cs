/*
 * Builds the unresolved-incidents Excel workbook and syncs each organisation's baseline policy
 * state. GetIncidentsReportData fetches Microsoft Defender unresolved incidents for an
 * organisation. It can add ConnectWise ticket details, using a client from
 * GetConnectWiseApiClient. PrepareIncidentsReportExcelData then turns that data into one flat row
 * per incident, which GenerateIncidentsReport lays out as a sheet. SyncBaselinePolicySettingsState
 * works out the effective baseline, then runs per-setting syncs that compare tenant values with it
 * and store the result; app registration can also be auto-remediated. Most methods catch and log
 * their own failures through _taskManager, so a failing organisation, incident or setting leaves
 * data missing instead of throwing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Returns the workbook bytes for a single sheet titled "Unresolved Incidents". The caller
        /// passes report data already filled in by GetIncidentsReportData. The
        /// includeConnectWiseColumns flag must be the same for the header and every body row,
        /// because both the column count and the width indexes below depend on it.
        /// </summary>
        public byte[] GenerateIncidentsReport(List<EmsComplianceReportData> emsComplianceReportData, bool includeConnectWiseColumns)
        {
            // LINQ OrderBy/ThenBy is a stable sort. Rows are grouped by customer username and then
            // organisation name, and incidents within one organisation keep the order the report
            // data gave them.
            List<EMSIncidentsReportExcelData> excelData = PrepareIncidentsReportExcelData(emsComplianceReportData).OrderBy(c => c.CustomerUsername).ThenBy(c => c.OrganizationName).ToList();

            // The graphics and font objects are handed to each row builder below; they are used
            // for the column widths returned through the out lists.
            var gr = _exchangeServerController.Value.GetSimpleGraphics();
            var font = _exchangeServerController.Value.GetSimpleFont();

            // Row index counter: the header takes 1, and each body row takes the next value in
            // sorted order. For example, three incidents occupy rows 2, 3 and 4.
            var idx = (uint)1;
            // These 19 titles fix the column positions that the width indexes below refer to.
            // Inserting or reordering a title means updating both the row data list and those
            // indexes.
            List<string> titleColumns = new List<string>
            {
                "Customer",
                "Customer Name",
                "Organization Name",
                "Incident Name",
                "Incident Id",
                "Tags",
                "Severity",
                "Investigation State",
                "Categories",
                "Impacted Assets",
                "Active Alerts",
                "Service Sources",
                "Detection Sources",
                "First Activity",
                "Last Activity",
                "Status",
                "Defender Assigned To",
                "Classification",
                "Determination"
            };
            // The three ConnectWise columns are appended at positions 19, 20 and 21, so they exist
            // only when the flag is set.
            if (includeConnectWiseColumns)
            {
                titleColumns.Add("ConnectWise - Ticket Number");
                titleColumns.Add("ConnectWise - Ticket Status");
                titleColumns.Add("ConnectWise - Resources Assigned");
            }
            // columnInfos starts as the header's widths, and each body row's widths are folded
            // into it afterwards.
            var headerRow = _exchangeServerController.Value.SingleRow(gr, font, out List<Double> columnInfos, idx++, titleColumns.ToArray());
            var colomnsRow = new List<Row>();
            foreach (var emsIncident in excelData)
            {
                // Values must appear in the same order as titleColumns, one per column.
                List<string> columnData = new List<string>
                {
                    emsIncident.CustomerUsername,
                    emsIncident.CustomerName,
                    emsIncident.OrganizationName,
                    emsIncident.IncidentName,
                    emsIncident.IncidentId,
                    emsIncident.Tags,
                    emsIncident.Severity,
                    emsIncident.InvestigationState,
                    emsIncident.Categories,
                    emsIncident.ImpactedAssets,
                    emsIncident.ActiveAlerts,
                    emsIncident.ServiceSources,
                    emsIncident.DetectionSources,
                    emsIncident.FirstActivity,
                    emsIncident.LastActivity,
                    emsIncident.Status,
                    emsIncident.AssignedTo,
                    emsIncident.Classification,
                    emsIncident.Determination
                };
                if (includeConnectWiseColumns)
                {
                    columnData.Add(emsIncident.ConnectWiseTicketNumber);
                    columnData.Add(emsIncident.ConnectWiseTicketStatus);
                    columnData.Add(emsIncident.ConnectWiseTicketResources);
                }
                // Builds the row with the multi-line cell builder and returns that row's widths in
                // nextRowColumnInfos, one entry per column.
                var bodyRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(gr, font, out List<Double> nextRowColumnInfos, idx++, columnData.ToArray());

                // These indexes are Tags (5), Investigation State (7), Categories (8), Impacted
                // Assets (9), Service Sources (11) and Detection Sources (12). Their body widths
                // are replaced with the running values before merging, so the body text in these
                // columns does not feed its own widths into columnInfos.
                nextRowColumnInfos[5] = columnInfos[5];
                nextRowColumnInfos[7] = columnInfos[7];
                nextRowColumnInfos[8] = columnInfos[8];
                nextRowColumnInfos[9] = columnInfos[9];
                nextRowColumnInfos[11] = columnInfos[11];
                nextRowColumnInfos[12] = columnInfos[12];

                // Index 21 is ConnectWise - Resources Assigned. It is guarded because without the
                // flag the rows hold only 19 columns.
                if (includeConnectWiseColumns)
                {
                    nextRowColumnInfos[21] = columnInfos[21];
                }

                _exchangeServerController.Value.MergeColumnInfo(columnInfos, nextRowColumnInfos);
                colomnsRow.Add(bodyRow);
            }

            // The last argument is passed as null, and the accumulated columnInfos supply the
            // final widths.
            return _exchangeServerController.Value.GenerateExcelReportGeneral("Unresolved Incidents", headerRow, colomnsRow.ToArray(), columnInfos, null);
        }

        /// <summary>
        /// Flattens the report data into one row per incident, copying the customer and
        /// organisation values into each row. Entries with a null or empty incident list add
        /// nothing. An exception while processing one entry is logged, and the loop moves on to the
        /// next entry. Rows already added for that entry before the exception stay in the result.
        /// </summary>
        private List<EMSIncidentsReportExcelData> PrepareIncidentsReportExcelData(List<EmsComplianceReportData> emsComplianceReportData)
        {
            var rows = new List<EMSIncidentsReportExcelData>();
            foreach (var item in emsComplianceReportData)
            {
                try
                {
                    var incidents = item.IncidentsReportData?.UnresolvedIncidentsData?.Incidents;
                    if(incidents == null || !incidents.Any())
                    {
                        continue;
                    }

                    var customerUsername = item.PackageOwner.UserName;
                    // A missing first or last name becomes an empty string, and the space is
                    // always kept. For example, FirstName "Ann" with LastName null gives "Ann ",
                    // and both null give " ".
                    var customerName = (item.PackageOwner.FirstName ?? string.Empty) + " " + (item.PackageOwner.LastName ?? string.Empty);
                    // The organisation display name is looked up once per entry and shared by all
                    // of its incident rows.
                    var organizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(item.Organization.Id);

                    foreach (var incident in incidents)
                    {
                        var excelIncident = new EMSIncidentsReportExcelData
                        {
                            CustomerUsername = customerUsername,
                            CustomerName = customerName,
                            OrganizationName = organizationName
                        };

                        //Incident excel row data
                        excelIncident.IncidentName = incident.IncidentName ?? string.Empty;
                        excelIncident.IncidentId = incident.IncidentId.ToString();
                        // An empty or null tag array gives an empty cell. Otherwise tags are
                        // joined with ", ", so ["a","b"] becomes "a, b".
                        excelIncident.Tags = incident.Tags != null && incident.Tags.Length > 0 ? string.Join(", ", incident.Tags) : string.Empty;
                        excelIncident.Severity = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentSeverityEnum(incident.Severity);
                        excelIncident.InvestigationState = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentInvestigationState(incident);
                        excelIncident.Categories = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentCategories(incident);
                        excelIncident.ImpactedAssets = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentImpactedAssests(incident);
                        excelIncident.ActiveAlerts = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentActiveAlerts(incident);
                        excelIncident.ServiceSources = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderServiceSources(incident);
                        excelIncident.DetectionSources = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderDetectionSources(incident);
                        excelIncident.FirstActivity = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderFirstActivity(incident);
                        excelIncident.LastActivity = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderLastActivity(incident);
                        excelIncident.Status = MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentStatusEnum(incident.Status);
                        excelIncident.AssignedTo = incident.AssignedTo ?? string.Empty;
                        excelIncident.Classification = incident.Classification ?? string.Empty;
                        excelIncident.Determination = incident.Determination ?? string.Empty;

                        // A missing ticket number becomes an empty cell. Incidents that
                        // PopulateEMSIncidentsByConnectWiseInfo did not match, or that were built
                        // without ConnectWise info, end up with all three ConnectWise cells empty.
                        excelIncident.ConnectWiseTicketNumber = incident.ConnectWiseTicketNumber != null ? incident.ConnectWiseTicketNumber.ToString() : string.Empty;
                        excelIncident.ConnectWiseTicketStatus = incident.ConnectWiseTicketStatus ?? string.Empty;
                        excelIncident.ConnectWiseTicketResources = incident.ConnectWiseTicketResources != null && incident.ConnectWiseTicketResources.Any() ? string.Join(", ", incident.ConnectWiseTicketResources) : string.Empty;

                        rows.Add(excelIncident);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on PrepareIncidentsReportExcelData for org id:{item.Organization.Id}");
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns a non-null EMSIncidentsReportData in all cases. UnresolvedIncidentsData is left
        /// null when the package has no "MicrosoftOnlineServices" service, when O365 settings are
        /// not set up, when the fetch fails, or when an exception occurs.
        /// PrepareIncidentsReportExcelData skips such entries.
        /// </summary>
        private EMSIncidentsReportData GetIncidentsReportData(int packageId, int orgId, bool includeConnectWiseInfo, ConnectWiseApiClient connectWiseApiClient)
        {
            _taskManager.Write($"Start GetIncidentsReportData for org id:{orgId}.");
            var incidentsReportData = new EMSIncidentsReportData();

            try
            {
                // A service id of 0 means the package has no such service, and incidents are then
                // not fetched.
                var serviceId = _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
                var isO365SettingsSetUp = _organizationController.Value.IsO365SettingsSetUp(orgId);
                if (serviceId != 0 && isO365SettingsSetUp)
                {
                    var esIncidents = GetMicrosoftDefenderUnresolvedIncidentsData(orgId);
                    if(esIncidents != null)
                    {
                        // Count is copied from the Defender result as given, not recomputed from
                        // the built list.
                        incidentsReportData.UnresolvedIncidentsData = new EMSIncidents()
                        {
                            Incidents = BuildEMSIncidentsData(orgId, esIncidents.Incidents, includeConnectWiseInfo, connectWiseApiClient),
                            Count = esIncidents.Count
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetIncidentsReportData for org id:{orgId}. Details: {ex}");
            }
            finally
            {
                _taskManager.Write($"End GetIncidentsReportData for org id:{orgId}");
            }

            return incidentsReportData;
        }

        /// <summary>
        /// Wraps the controller call so that a failure is logged as a warning and returned as null;
        /// GetIncidentsReportData treats null as no incident data.
        /// </summary>
        private EsMicrosoftDefenderIncidents? GetMicrosoftDefenderUnresolvedIncidentsData(int orgId)
        {
            EsMicrosoftDefenderIncidents? incidents = null;

            try
            {
                incidents = _microsoftOnlineServiceController.Value.GetMicrosoftDefenderUnresolvedIncidents(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetMicrosoftDefenderUnresolvedIncidentsData for org id:{orgId}. Details: {ex}");
            }

            return incidents;
        }

        /// <summary>
        /// Converts Defender incidents to EMSIncident objects, returning null for null input and an
        /// empty list for an empty one. ConnectWise enrichment runs only when it is requested and a
        /// client exists. A null client from GetConnectWiseApiClient therefore quietly leaves the
        /// ConnectWise fields unset.
        /// </summary>
        private List<EMSIncident>? BuildEMSIncidentsData(int orgId, List<MicrosoftDefenderIncident>? microsoftDefenderIncidents, bool includeConnectWiseInfo, ConnectWiseApiClient? connectWiseApiClient)
        {
            if(microsoftDefenderIncidents == null) { return null; }

            var incidents = microsoftDefenderIncidents.Select(x => new EMSIncident(x)).ToList();
            if (includeConnectWiseInfo && connectWiseApiClient != null)
            {
                PopulateEMSIncidentsByConnectWiseInfo(orgId, incidents, connectWiseApiClient);
            }

            return incidents;
        }

        /// <summary>
        /// Updates the given incidents in place. If loading the ConnectWise incident list fails,
        /// the outer catch logs it and no incident gets ConnectWise data. A failure on one incident
        /// is caught inside the loop, so the remaining incidents are still processed.
        /// </summary>
        private void PopulateEMSIncidentsByConnectWiseInfo(int orgId, List<EMSIncident> incidents, ConnectWiseApiClient connectWiseApiClient)
        {
            _taskManager.Write($"Start populate incidents by ConnectWise Info. Org Id:{orgId}.");
            try
            {
                // Sorting newest-first makes FirstOrDefault pick the most recently created
                // ConnectWise record when several share a Defender incident id. OrderByDescending
                // is deferred, so the sort runs again for each lookup in the loop.
                var cwIncidents = _connectWiseController.Value.GetConnectWiseIncidents(orgId, null).OrderByDescending(x => x.CreatedDate).AsEnumerable();
                foreach (var incident in incidents)
                {
                    try
                    {
                        var cwIncident = cwIncidents.FirstOrDefault(x => x.MicrosoftDefenderIncidentId == incident.IncidentId);
                        if (cwIncident != null)
                        {
                            // The ticket number is set before the ticket is fetched. If GetTicket
                            // returns null or throws, the incident keeps the number but has no
                            // status or resources.
                            incident.ConnectWiseTicketNumber = cwIncident.TicketId;
                            var cwTicket = connectWiseApiClient.GetTicket(cwIncident.TicketId);
                            if (cwTicket != null)
                            {
                                // A ticket without a status gives a null status, which
                                // PrepareIncidentsReportExcelData turns into an empty cell.
                                incident.ConnectWiseTicketStatus = cwTicket.Status?.Name;
                                incident.ConnectWiseTicketResources = cwTicket.Resources;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning($"Warning: PopulateEMSIncidentsByConnectWiseInfo. OrgId:{orgId}. IncidentId:{incident.IncidentId}. Details: {ex}");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: PopulateEMSIncidentsByConnectWiseInfo. OrgId:{orgId}. Details: {ex}");
            }
        }

        /// <summary>
        /// Returns a client only when VerifyConnectWiseSettings accepts the settings. A rejection
        /// or an exception yields null, which makes BuildEMSIncidentsData skip ConnectWise
        /// enrichment.
        /// </summary>
        private ConnectWiseApiClient? GetConnectWiseApiClient(ConnectWisePolicySettingsModel? connectWisePolicySettings)
        {
            try
            {
                if (_connectWisePolicy.Value.VerifyConnectWiseSettings(connectWisePolicySettings))
                {
                    return new ConnectWiseApiClient(
                        connectWisePolicySettings.ApiUrl,
                        connectWisePolicySettings.CompanyId,
                        connectWisePolicySettings.PublicKey,
                        connectWisePolicySettings.PrivateKey,
                        connectWisePolicySettings.ClientId,
                        _userController);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: Get connect wise api client. Details: {ex}");
            }

            return null;
        }

        /// <summary>
        /// The stored states for the organisation are read once, before any setting is synced.
        /// Every per-setting sync receives that same snapshot to pass to
        /// StoreBaselinePolicySettingState. An exception outside the individual syncs is logged as
        /// a warning, and the end message is written in any case.
        /// </summary>
        private void SyncBaselinePolicySettingsState(SecurityCompliancePolicySettingsModel securityCompliancePolicySettings, EmsComplianceReportData reportData)
        {

            _taskManager.Write($"Start SyncBaselinePolicySettingsState for org id:{reportData.Organization.Id}.");

            try
            {
                var existingSettings = _organizationController.Value.GetSecurityComplianceBaselinePolicySettingsState(reportData.Organization.Id);

                // When the organisation overrides the global policy, a baseline is built from its
                // own Azure settings. The first seven flags default to false when unset. The Azure
                // AD license is copied as is. The last six values fall back to the global policy.
                // For example, with the override on and BaselineSpamFilteringEnabled null, a
                // global value of true gives true, while a null BaselineSafeLinksEnabled gives
                // false whatever the global value is. Without the override, the global settings
                // object is used unchanged.
                var effectiveBaselineSettings = (reportData.AzureSecuritySettings.BaseLineOverrideGlobalPolicy)
                    ? new SecurityCompliancePolicySettingsModel
                    {
                        BaselineAutoRemediateEnabled = reportData.AzureSecuritySettings.BaselineAutoRemediateEnabled ?? false,
                        BaselineSafeLinksEnabled = reportData.AzureSecuritySettings.BaselineSafeLinksEnabled ?? false,
                        BaselineMfaEnforcedByConditionalAccess = reportData.AzureSecuritySettings.BaselineMfaEnforcedByConditionalAccess ?? false,
                        BaselineDiagnosticSettingsEnabled = reportData.AzureSecuritySettings.BaselineDiagnosticSettingsEnabled ?? false,
                        BaselineUsersCanRegisterApplications = reportData.AzureSecuritySettings.BaselineUsersCanRegisterApplications ?? false,
                        BaselineRestrictAccessToAzureADPortal = reportData.AzureSecuritySettings.BaselineRestrictAccessToAzureADPortal ?? false,
                        BaselineRequireMfaAuthToJoinDevices = reportData.AzureSecuritySettings.BaselineRequireMfaAuthToJoinDevices ?? false,
                        BaselineAzureAdLicense = reportData.AzureSecuritySettings.BaselineAzureAdLicense,
                        BaselineBlockLegacyAuthenticationEnabled = reportData.AzureSecuritySettings.BaselineBlockLegacyAuthenticationEnabled ?? securityCompliancePolicySettings.BaselineBlockLegacyAuthenticationEnabled,
                        BaselineSpamFilteringEnabled = reportData.AzureSecuritySettings.BaselineSpamFilteringEnabled ?? securityCompliancePolicySettings.BaselineSpamFilteringEnabled,
                        BaselineUnifiedAuditLogEnabled = reportData.AzureSecuritySettings.BaselineUnifiedAuditLogEnabled ?? securityCompliancePolicySettings.BaselineUnifiedAuditLogEnabled,
                        BaselineUnifiedAuditLogMinimumDays = reportData.AzureSecuritySettings.BaselineUnifiedAuditLogMinimumDays ?? securityCompliancePolicySettings.BaselineUnifiedAuditLogMinimumDays,
                        BaselineUserConsentSettings = reportData.AzureSecuritySettings.BaselineUserConsentSettings ?? securityCompliancePolicySettings.BaselineUserConsentSettings,
                        BaselineStandardProtectionEnabled = reportData.AzureSecuritySettings.BaselineStandardProtectionEnabled ?? securityCompliancePolicySettings.BaselineStandardProtectionEnabled
                    }
                    : securityCompliancePolicySettings;

                _taskManager.Write($"Auto-Remediate Enabled: {effectiveBaselineSettings.BaselineAutoRemediateEnabled}");

                // --- 2. Compare EMS State vs Custom Baseline State & Store Results ---

                if (reportData.IsExchangeOnlineExists)
                {
                    // These four settings are synced only when Exchange Online exists for the
                    // organisation; the syncs after this block run in all cases.
                    SyncBaselinePolicySettingSafeLinksEnabled(effectiveBaselineSettings, existingSettings, reportData);                    
                    SyncBaselinePolicySettingSpamFilteringEnabled(effectiveBaselineSettings, existingSettings, reportData);
                    SyncBaselinePolicySettingUnifiedAuditLogEnabled(effectiveBaselineSettings, existingSettings, reportData);
                    SyncBaselinePolicySettingStandardProtectionEnabled(effectiveBaselineSettings, existingSettings, reportData);
                }
                SyncBaselinePolicySettingMfaEnforcedByConditionalAccess(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingDiagnosticSettingsEnabled(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingUsersCanRegisterApplications(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingRestrictAccessToAzureADPortal(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingRequireMfaAuthToJoinDevices(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingAzureAdLicense(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingBlockLegacyAuthenticationEnabled(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingIntuneMdmUserScope(effectiveBaselineSettings, existingSettings, reportData);
                SyncBaselinePolicySettingUserConsentSettings(effectiveBaselineSettings, existingSettings, reportData);                
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingsState for org id:{reportData.Organization.Id}. Details: {ex}");
            }
            finally
            {
                _taskManager.Write($"End SyncBaselinePolicySettingsState for org id:{reportData.Organization.Id}.");
            }
        }

        /// <summary>
        /// The flag passed to StoreBaselinePolicySettingState is true when the tenant's
        /// SafeLinksEnabled equals the baseline value. This matches the position where the
        /// app-registration sync passes emsSettingMatchesBaseline. This setting is never
        /// remediated, so wasRemediated is always false.
        /// </summary>
        private void SyncBaselinePolicySettingSafeLinksEnabled(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var isEmsSettingEnabled = reportData.Microsoft365SecuritySettings.SafeLinksEnabled;
                var isBaselineSettingEnabled = baselinePolicySettings.BaselineSafeLinksEnabled;
                var isDeviationToBaseline = isEmsSettingEnabled == isBaselineSettingEnabled;

                StoreBaselinePolicySettingState(reportData.Organization.Id, SecurityComplianceBaselinePolicySetting.SafeLinksEnabled, existingSettings, isDeviationToBaseline, false);

            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingSafeLinksEnabled for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// The tenant value comes from EmsSettingsHelper evaluating the Azure security settings for
        /// an MFA conditional access rule. The flag stored is true when that value equals the
        /// baseline, and no remediation is attempted.
        /// </summary>
        private void SyncBaselinePolicySettingMfaEnforcedByConditionalAccess(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var isEmsSettingEnabled = EmsSettingsHelper.EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled(reportData.AzureSecuritySettings);
                var isBaselineSettingEnabled = baselinePolicySettings.BaselineMfaEnforcedByConditionalAccess;
                var isDeviationToBaseline = isEmsSettingEnabled == isBaselineSettingEnabled;

                StoreBaselinePolicySettingState(reportData.Organization.Id, SecurityComplianceBaselinePolicySetting.MfaEnforcedByConditionalAccess, existingSettings, isDeviationToBaseline, false);

            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingMfaEnforcedByConditionalAccess for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// The stored flag is true when DiagnosticSettingsMonitoringEnabled equals the baseline
        /// value, and no remediation is attempted.
        /// </summary>
        private void SyncBaselinePolicySettingDiagnosticSettingsEnabled(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var isEmsSettingEnabled = reportData.AzureSecuritySettings.DiagnosticSettingsMonitoringEnabled;
                var isBaselineSettingEnabled = baselinePolicySettings.BaselineDiagnosticSettingsEnabled;
                var isDeviationToBaseline = isEmsSettingEnabled == isBaselineSettingEnabled;

                StoreBaselinePolicySettingState(reportData.Organization.Id, SecurityComplianceBaselinePolicySetting.DiagnosticSettingsEnabled, existingSettings, isDeviationToBaseline, false);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingDiagnosticSettingsEnabled for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }

        /// <summary>
        /// When the additional user settings are missing, only an informational line is written,
        /// and no state is stored for this setting in this run.
        /// </summary>
        private void SyncBaselinePolicySettingUsersCanRegisterApplications(SecurityCompliancePolicySettingsModel baselinePolicySettings, IEnumerable<SecurityComplianceBaselinePolicySettingState> existingSettings, EmsComplianceReportData reportData)
        {
            try
            {
                var settings = reportData.EmsComplianceReportAdditionalData?.UserSettings;
                if (settings == null)
                {
                    _taskManager.Write($"No data for setting:'{SecurityComplianceBaselinePolicySetting.UsersCanRegisterApplications.GetDescription()}'.");
                    return;
                }

                // For example, with a tenant value of true and a baseline of false, the values do
                // not match. Remediation is then tried only if auto-remediate is on in the
                // effective baseline.
                var emsSettingMatchesBaseline = settings.UsersCanRegisterApps == baselinePolicySettings.BaselineUsersCanRegisterApplications;
                var wasRemediated = false;
                // Auto-Remediation Logic
                if (!emsSettingMatchesBaseline && baselinePolicySettings.BaselineAutoRemediateEnabled)
                {
                    try
                    {
                        // Pushes the baseline value to the tenant's directory properties. Only a
                        // true result counts as remediated and is then stored as matching.
                        var success = _microsoftOnlineServiceController.Value.UpdateDirectoriesProperties(reportData.Organization.Id,
                            new DirectoriesPropertiesUpdateModel
                            {
                                UsersCanRegisterApps = baselinePolicySettings.BaselineUsersCanRegisterApplications
                            });
                        if (success)
                        {
                            emsSettingMatchesBaseline = true;
                            wasRemediated = true;
                        }
                        else
                        {
                            // A false result leaves emsSettingMatchesBaseline false and
                            // wasRemediated false, so the mismatch is still stored.
                            _taskManager.WriteWarning($"Warning: Auto-Remediation setting:'{SecurityComplianceBaselinePolicySetting.UsersCanRegisterApplications.GetDescription()}' returned false for org id:{reportData.Organization.Id}. Update may have failed silently or policy is not applicable.");
                        }
                    }
                    catch (Exception autoRemEx)
                    {
                        // The inner catch keeps a failed remediation from skipping the store call
                        // below, so the mismatch state is still recorded.
                        _taskManager.WriteWarning($"Warning: Auto-Remediation setting:'{SecurityComplianceBaselinePolicySetting.UsersCanRegisterApplications.GetDescription()}' for org id:{reportData.Organization.Id}. Details: {autoRemEx}");
                    }
                }
                // Stored on every path that reaches this line, whether or not the values match and
                // whether or not remediation was tried.
                StoreBaselinePolicySettingState(reportData.Organization.Id, SecurityComplianceBaselinePolicySetting.UsersCanRegisterApplications, existingSettings, emsSettingMatchesBaseline, wasRemediated);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: SyncBaselinePolicySettingUsersCanRegisterApplications for org id:{reportData.Organization.Id}. Details: {ex}");
            }
        }
    }
}
