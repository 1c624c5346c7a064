using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    /// <summary>
    /// Provides logic for managing Enterprise Mobility + Security (EMS) compliance reports and related organization,
    /// Azure, Exchange Online, and Windows Autopilot configuration data.
    /// </summary>
    /// <remarks>The EmsComplianceReportLogic class interacts with Microsoft Online Services, Azure AD,
    /// Exchange Online, and Windows Autopilot APIs to collect policy, security, device management,
    /// and tenant information required for EMS compliance analysis.</remarks>
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        #region EMS Compliance Report Data

        /// <summary>
        /// Whether the tenant has modern authentication enabled in Exchange Online.
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private bool? GetO365ModernAuthenticationEnabled(int orgId)
        {
            // Stays null when the lookup fails, so the report can tell "unknown" apart from false.
            bool? result = null;

            try
            {
                result = _exchangeOnlineController.Value.IsOrganizationModernAuthenticationEnabled(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetO365ModernAuthenticationEnabled)} for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Gets the Diagnostic Settings meets requirements data to generate EMS Compliance Report.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="azureSecuritySettings"></param>
        /// <param name="isAzureSubscriptionExists"></param>
        /// <returns></returns>
        private EMSComplienceDiagnosticSettingsData? GetDiagnosticSettingsData(int orgId,
            OrganizationAzureSecuritySettings azureSecuritySettings, bool isAzureSubscriptionExists)
        {
            // Returns null when monitoring is turned off, so the report can tell "not requested"
            // apart from the status messages below, which all mean "requested but not in place".
            if (!azureSecuritySettings.DiagnosticSettingsMonitoringEnabled)
                return null;

            try
            {
                // The checks run from cheapest to costliest: local settings first, remote lookups
                // only once the stored workspace id and setting name are present.
                if (!isAzureSubscriptionExists)
                    return new EMSComplienceDiagnosticSettingsData { StatusInfoMessage = "No Existing Azure Subscription." };

                // The stored value is whitespace here, so WorkspaceName carries that same blank
                // value.
                if (string.IsNullOrWhiteSpace(azureSecuritySettings.DiagnosticSettingsWorkspaceId))
                    return new EMSComplienceDiagnosticSettingsData
                    {
                        WorkspaceName = azureSecuritySettings.DiagnosticSettingsWorkspaceId,
                        StatusInfoMessage = "Workspace doesn't setup.",
                    };

                if (string.IsNullOrWhiteSpace(azureSecuritySettings.DiagnosticSettingsMonitorSettingWithName))
                    return new EMSComplienceDiagnosticSettingsData
                    {
                        WorkspaceName = azureSecuritySettings.DiagnosticSettingsWorkspaceId,
                        StatusInfoMessage = "Diagnostic Setting doesn't setup.",
                    };

                var workspaces = _microsoftOnlineServiceController.Value.GetAzureWorkspacesSimplify(orgId);
                // The stored workspace id is compared with the workspace CustomerId ignoring case;
                // the remote lookup below then needs the workspace Id, not the stored value.
                var workspace = workspaces.FirstOrDefault(x => string.Equals(x.CustomerId, azureSecuritySettings.DiagnosticSettingsWorkspaceId, StringComparison.InvariantCultureIgnoreCase));

                if (workspace == null)
                    return new EMSComplienceDiagnosticSettingsData
                    {
                        WorkspaceName = azureSecuritySettings.DiagnosticSettingsWorkspaceId,
                        StatusInfoMessage = "Workspace doesn't exist anymore.",
                    };

                var diagnosticSettingByName = _microsoftOnlineServiceController.Value.GetDiagnosticSettingByName(orgId,
                    workspace.Id, azureSecuritySettings.DiagnosticSettingsMonitorSettingWithName, true);

                if (diagnosticSettingByName == null)
                    return new EMSComplienceDiagnosticSettingsData
                    {
                        WorkspaceName = workspace.Name,
                        StatusInfoMessage = "Diagnostic Setting doesn't exist anymore.",
                    };

                // MeetRequirements is only computed once both the workspace and the named
                // diagnostic setting have been found.
                return new EMSComplienceDiagnosticSettingsData
                {
                    WorkspaceName = workspace.Name,
                    MeetRequirements = DiagnosticSettingsHelper.IsMeetRequirements(diagnosticSettingByName),
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: Get Diagnostic Settings Data for org id:{orgId}. " +
                    $"Workspace Id:'{azureSecuritySettings.DiagnosticSettingsWorkspaceId}'. " +
                    $"Setting Name:'{azureSecuritySettings.DiagnosticSettingsMonitorSettingWithName}'. " +
                    $"Details: {ex}");
            }
            // Reached only after an exception; a failed lookup gives null, the same as monitoring
            // switched off.
            return null;
        }

        private MdmApplicationModel? GetMdmApplicationMicrosoftIntune(int itemId)
        {
            MdmApplicationModel? result = null;

            try
            {
                // Looks up the MDM application by the Intune app id constant; a failure is logged
                // and gives null.
                result = _microsoftOnlineServiceController.Value.GetMdmApplication(itemId, MDMApplication_MicrosoftIntuneAppIdGuid, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetMdmApplicationMicrosoftIntune)} for org id:{itemId}. " +
                    $"Details: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Overall and identity secure score percentages for the tenant.
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private EmsComplianceMicrosoftDefenderSecureScore? GetMicrosoftDefenderSecureScore(int orgId)
        {
            EmsComplianceMicrosoftDefenderSecureScore? result = null;

            try
            {
                // Only the first returned score entry is used; with an empty or null response the
                // result stays null.
                var response = _microsoftOnlineServiceController.Value.GetSecureScores(orgId, 1, true);
                var data = response?.FirstOrDefault();

                if (data != null)
                {
                    result = new EmsComplianceMicrosoftDefenderSecureScore
                    {
                        ScoreAverage = CalculateSecureScoreAverage(data.CurrentScore, data.MaxScore),
                        IdentityScoreAverage = CalculateSecureScoreAverage(data.IdentityCurrentScore, data.IdentityMaxScore),
                    };
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    $"Warning: {nameof(GetMicrosoftDefenderSecureScore)} for org id:{orgId}. Details: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Turns a current and a maximum score into a percentage of the maximum.
        /// </summary>
        private static double CalculateSecureScoreAverage(double currentScore, double maxScore)
        {
            // A maximum below 0.00001 counts as zero and yields 0 instead of dividing by it.
            // Otherwise the result is a percentage rounded to two places, e.g. 37 of 80 gives
            // 46.25.
            return maxScore < 0.00001
                ? 0
                : Math.Round((currentScore * 100) / maxScore, 2);
        }

        private OrganizationBranding? GetOrganizationBrandingDefault(int orgId)
        {
            OrganizationBranding? result = null;
            try
            {
                result = _microsoftOnlineServiceController.Value.GetOrganizationBrandingDefault(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetOrganizationBrandingDefault)} for org id:{orgId}. Details: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Gets the Safe Links configuration status data to generate EMS Compliance Report.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="microsoft365SecuritySettings"></param>
        /// <returns></returns>
        private EMSComplienceSafeLinksData? GetSafeLinksData(int orgId,
            EsOrganizationMicrosoft365SecuritySettingsModel microsoft365SecuritySettings)
        {
            // Null settings and a disabled feature are treated the same way: no data and no remote
            // call.
            if (microsoft365SecuritySettings == null || !microsoft365SecuritySettings.SafeLinksEnabled)
                return null;

            try
            {
                return new EMSComplienceSafeLinksData
                {
                    PolicyName = "CYNEDEX Safe Links Policy",
                    IsConfigured = _exchangeOnlineController.Value.Microsoft365SecuritySafeLinksSettingsIsConfigured(
                        orgId,
                        microsoft365SecuritySettings.SafeLinksDomains?.ToArray(),
                        microsoft365SecuritySettings.SafeLinksDoNotRewriteUrls?.Select(x => x.Url).ToArray(),
                        true),
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: Get Safe Links Data for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return null;
        }

        /// <summary>
        /// Gets the Spam Filtering configuration status data to generate EMS Compliance Report.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="microsoft365SecuritySettings"></param>
        /// <returns></returns>
        private EMSComplienceSpamFilteringData? GetSpamFilteringData(int orgId,
            EsOrganizationMicrosoft365SecuritySettingsModel microsoft365SecuritySettings)
        {
            // Null settings and a disabled feature are treated the same way: no data and no remote
            // call.
            if (microsoft365SecuritySettings == null || !microsoft365SecuritySettings.SpamFilteringEnabled)
                return null;

            try
            {
                var configs = new EsEoSpamFilteringConfigs
                {
                    OverrideGlobalPolicy = microsoft365SecuritySettings.SpamFilteringOverrideGlobalPolicy,
                    AntiMalwarePolicy = microsoft365SecuritySettings.SpamFilteringAntiMalwarePolicy,
                    AntiPhishPolicy = microsoft365SecuritySettings.SpamFilteringAntiPhishPolicy,
                    AntiSpamPolicy = microsoft365SecuritySettings.SpamFilteringAntiSpamPolicy,
                };

                return new EMSComplienceSpamFilteringData
                {
                    IsConfigured = _exchangeOnlineController.Value.Microsoft365SecuritySpamFilteringSettingsIsConfigured(orgId, configs, true),
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: Get Spam Filtering Data for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return null;
        }

        /// <summary>
        /// Current System-preferred MFA policy configuration for the tenant.
        /// </summary>
        /// <param name="orgId">The unique identifier of the organization (tenant) to check.</param>
        /// <returns>The current System-preferred MFA policy configuration for the tenant.</returns>
        private SystemPreferredMfaPolicy? GetSystemPreferredMfaPolicy(int orgId)
        {
            SystemPreferredMfaPolicy? result = null;

            try
            {
                result = _microsoftOnlineServiceController.Value.GetSystemPreferredMfaPolicy(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetSystemPreferredMfaPolicy)} for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return result;
        }

        private static string FormatSystemPreferredMfaPolicyTargets(SystemPreferredMfaPolicyTarget[]? targets)
        {
            // A null or empty array both give an empty string.
            if (targets == null || !targets.Any())
                return string.Empty;

            // Each target shows its group name, or its id when the name is null.
            return string.Join(",", targets.Select(x => x.GroupName ?? x.Id));
        }

        /// <summary>
        /// Produces an Excel report with the risky sign-ins, risk detections and risky users sheets.
        /// </summary>
        /// <param name="emsComplianceReportData">The list of compliance report data per tenant to analyze.</param>
        /// <returns>A byte array containing the Excel file data for the report.</returns>
        public byte[] GenerateRiskyUsersReport(List<EmsComplianceReportData> emsComplianceReportData)
        {
            // The sheet order here is the order of the sheets in the workbook.
            List<GenerateExcelReportGeneralSheetModel> sheets =
            [
                GenerateRiskySignInsReportSheet(emsComplianceReportData),
                GenerateRiskDetectionsReportSheet(emsComplianceReportData),
                GenerateRiskyUsersReportSheet(emsComplianceReportData),
            ];

            return _exchangeServerController.Value.GenerateExcelReportGeneral(sheets);
        }

        private GenerateExcelReportGeneralSheetModel GenerateRiskyUsersReportSheet(List<EmsComplianceReportData> emsComplianceReportData)
        {
            #region Create Data

            // Rows are sorted by customer, then organization, with the most recently updated risk
            // first inside each pair.
            var data = PrepareRiskyUsersReportExcelData(emsComplianceReportData)
                .OrderBy(c => c.CustomerUsername)
                .ThenBy(c => c.OrganizationName)
                .ThenByDescending(c => c.RiskLastUpdatedDateTime)
                .ToList();

            #endregion

            #region Create Sheet

            var graphics = _exchangeServerController.Value.GetSimpleGraphics();
            var font = _exchangeServerController.Value.GetSimpleFont();
            // Row indexes start at 1 for the header, and every data row takes the next index, so
            // indexes stay contiguous.
            uint index = 1;

            var headerRow = _exchangeServerController.Value.SingleRow(
                graphics,
                font,
                out var groupedColumnInfo,
                index++,
                new[]
                {
                    "Customer",
                    "Customer Name",
                    "Organization Name",
                    "User Display Name",
                    "User Principal Name",
                    "Risk State",
                    "Risk Level",
                    "Risk Detail",
                    "Risk Last Updated",
                    "Risk Status",
                });

            var dataRows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
            foreach (var row in data)
            {
                // Each data row's column widths are merged into the header's column info, so the
                // sheet's final widths cover the widest value in every column.
                var singleRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(
                    graphics,
                    font,
                    out var columnDateInfo,
                    index++,
                    [
                        row.CustomerUsername,
                        row.CustomerName,
                        row.OrganizationName,
                        row.UserDisplayName,
                        row.UserPrincipalName,
                        row.RiskState,
                        row.RiskLevel,
                        row.RiskDetail,
                        row.RiskLastUpdated,
                        row.RiskStatus,
                    ]);

                _exchangeServerController.Value.MergeColumnInfo(groupedColumnInfo, columnDateInfo);

                dataRows.Add(singleRow);
            }

            return new GenerateExcelReportGeneralSheetModel
            {
                SheetName = "Risky Users",
                HeaderRow = headerRow,
                DataRows = dataRows.ToArray(),
                ColumnInfo = groupedColumnInfo,
            };

            #endregion
        }

        /// <summary>
        /// Shows how many of the given flags are true against the total, e.g. true, false, true
        /// gives "2/3"; with no arguments it gives "0/0".
        /// </summary>
        private static string CalculateIdentityProtectionPoliciesConfigured(params bool[] values)
        {
            var numberOfPoliciesConfigured = values.Count(v => v);
            var totalNumberOfPolicies = values.Length;

            return $"{numberOfPoliciesConfigured}/{totalNumberOfPolicies}";
        }

        #region Microsoft Managed Policies

        /// <summary>
        /// Gets Microsoft-managed conditional access policy states for the organization (per-tenant data,
        /// e.g. <c>displayName</c> starting with "Microsoft-managed: {Policy Name}").
        /// </summary>
        /// <param name="orgId">Enterprise Server organization / service provider ID.</param>
        /// <returns>Policy states, or <c>null</c> if the data could not be retrieved.</returns>
        private EmsComplianceMicrosoftManagedPoliciesState? GetMicrosoftManagedPoliciesState(int orgId)
        {
            EmsComplianceMicrosoftManagedPoliciesState? result = null;

            try
            {
                // One policy list is fetched and shared by all five lookups. If this call throws,
                // the whole state object is null; a failure inside a single lookup only nulls that
                // one field.
                var policies = _microsoftOnlineServiceController.Value.GetAllConditionalAccessPolicies(orgId, true);

                result = new EmsComplianceMicrosoftManagedPoliciesState
                {
                    BlockLegacyAuthenticationPolicyState = GetMicrosoftManagedPolicyState(orgId, policies, "Block legacy authentication"),
                    BlockDeviceCodeFlowPolicyState = GetMicrosoftManagedPolicyState(orgId, policies, "Block device code flow"),
                    MfaForAdminsAccessingMicrosoftAdminPortalsPolicyState = GetMicrosoftManagedPolicyState(orgId, policies, "Multifactor authentication for admins accessing Microsoft Admin portals"),
                    MfaForPerUserMultifactorAuthenticationUsersPolicyState = GetMicrosoftManagedPolicyState(orgId, policies, "Multifactor authentication for per-user multifactor authentication users"),
                    MfaAndReauthenticationForRiskySignInsPolicyState = GetMicrosoftManagedPolicyState(orgId, policies, "Multifactor authentication and reauthentication for risky sign-ins"),
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetMicrosoftManagedPoliciesState)} for org id:{orgId}. " +
                    $"Details: {ex}");
            }

            return result;
        }

        #endregion

        #endregion

        #region Microsoft Online Services

        /// <summary>
        /// Gets the Microsoft-managed policy state by its <paramref name="policyName"/>.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="policies"></param>
        /// <param name="policyName"></param>
        /// <returns></returns>
        private EmsComplianceConditionaAccessPolicyState? GetMicrosoftManagedPolicyState(
            int orgId,
            List<AadConditionalAccessPolicy> policies,
            string policyName)
        {
            EmsComplianceConditionaAccessPolicyState? result = null;

            try
            {
                // A policy matches only when its trimmed display name starts with
                // "Microsoft-managed:" (any case) and the remainder, trimmed, equals the requested
                // name ignoring case; the first match wins if several share a name.
                var microsoftManagedPolicy = policies.FirstOrDefault(x => x.DisplayName.Trim().StartsWith("Microsoft-managed:", StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(x.DisplayName.Trim().Substring("Microsoft-managed:".Length).Trim(), policyName.Trim(), StringComparison.InvariantCultureIgnoreCase));

                // No matching policy is reported as Absent rather than null, so null stays
                // reserved for a failed lookup or an unknown state.
                if (microsoftManagedPolicy == null)
                    return EmsComplianceConditionaAccessPolicyState.Absent;

                // Any state outside the three known values throws, is logged as a warning below,
                // and leaves the result null; a new state value therefore shows up as missing
                // data, not as a wrong state.
                result = microsoftManagedPolicy.State switch
                {
                    AadConditionalAccessPolicyState.Enabled => EmsComplianceConditionaAccessPolicyState.On,
                    AadConditionalAccessPolicyState.Disabled => EmsComplianceConditionaAccessPolicyState.Off,
                    AadConditionalAccessPolicyState.EnabledForReportingButNotEnforced => EmsComplianceConditionaAccessPolicyState.ReportOnly,
                    _ => throw new InvalidOperationException($"Unexpected policy state: {microsoftManagedPolicy.State}")
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetMicrosoftManagedPolicyState)} for org id:{orgId}. " +
                    $"Policy Name:'{policyName}'. Details: {ex}");
            }

            return result;
        }

        #endregion

        #region Exchange Online Data

        /// <summary>
        /// Gets the Exchange Online tenant Admin Audit Log configuration.
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private ExchangeOnlineAdminAuditLogConfig? GetExchangeOnlineAdminAuditLogConfig(int orgId)
        {
            ExchangeOnlineAdminAuditLogConfig? result = null;

            try
            {
                result = _exchangeOnlineController.Value.GetAdminAuditLogConfig(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetExchangeOnlineAdminAuditLogConfig)} for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Formats <paramref name="adminAuditLogAgeLimit"/> as whole days plus a precise span, e.g. "365 days (365.00:00:00)".
        /// Returns an empty string when the age limit is not set.
        /// </summary>
        /// <param name="adminAuditLogAgeLimit">Admin audit log retention age limit from <see cref="ExchangeOnlineAdminAuditLogConfig"/>.</param>
        private static string FormatAdminAuditLogRetentionLimit(TimeSpan? adminAuditLogAgeLimit)
        {
            if (!adminAuditLogAgeLimit.HasValue)
                return string.Empty;

            var ts = adminAuditLogAgeLimit.Value;
            // Days holds whole days only, and the span in parentheses keeps the remainder, e.g.
            // 90.12:00:00 gives "90 days (90.12:00:00)".
            return $"{ts.Days} days ({ts})";
        }

        #endregion

        #region EMS Compliance Report - Intune data

        /// <summary>
        /// Gets the Intune Apple VPP tokens state aggregated for an organization.
        /// </summary>
        /// <param name="orgId">Enterprise Server organization / service provider ID.</param>
        /// <returns>The aggregated tokens state, or <c>null</c> if the data could not be retrieved.</returns>
        /// <remarks>
        /// Never throws: exceptions are surfaced as warnings and <c>null</c> is returned.
        /// </remarks>
        private EmsCompliancetIntuneAppleVppTokensState? GetIntuneAppleVppTokensState(int orgId)
        {
            EmsCompliancetIntuneAppleVppTokensState? result = null;

            try
            {
                var tokens = _microsoftOnlineServiceController.Value.GetIntuneAppleVppTokens(orgId, true);

                // A null token list is returned as null, unlike an empty one, which is reported as
                // zero tokens.
                if (tokens == null)
                    return null;

                // An empty token list counts as all active with no expiration or update dates; Min
                // and Max below would throw on an empty sequence, so this case must be handled
                // first.
                if (!tokens.Any())
                    return new EmsCompliancetIntuneAppleVppTokensState
                    {
                        TotalTokens = 0,
                        AllActive = true,
                    };

                var tokenList = tokens.ToList();
                result = new EmsCompliancetIntuneAppleVppTokensState
                {
                    TotalTokens = tokenList.Count,
                    AllActive = tokenList.All(t => t.State?.EnumValue != IntuneAppleVppTokenState.Expired),
                    EarliestExpiration = tokenList.Min(t => t.ExpirationDateTime),
                    LastUpdated = tokenList.Max(t => t.LastModifiedDateTime),
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetIntuneAppleVppTokensState)} for org id:{orgId}. Details: {ex}");
            }

            return result;
        }

        /// <summary>
        /// Gets the number of <c>windowsAutopilotDeploymentProfiles</c> configured for the tenant.
        /// </summary>
        /// <param name="orgId">Enterprise Server organization / service provider ID.</param>
        /// <returns>The count, or <c>null</c> if the data could not be retrieved.</returns>
        /// <remarks>
        /// Never throws: exceptions are surfaced as warnings and
        /// <c>null</c> is returned, consistent with the other data gathering helpers.
        /// </remarks>
        private long? GetWindowsAutopilotProfilesCount(int orgId)
        {
            try
            {
                return _microsoftOnlineServiceController.Value.GetWindowsAutopilotProfilesCount(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetWindowsAutopilotProfilesCount)} for org id:{orgId}. Details: {ex}");
            }

            return null;
        }

        /// <summary>
        /// Gets the Windows Autopilot default template configured for the organization's tenant.
        /// </summary>
        /// <param name="orgId">Enterprise Server organization / service provider ID.</param>
        /// <returns>
        /// The default Windows Autopilot template data, or <c>null</c> if no template is
        /// marked as default or the data could not be retrieved.
        /// </returns>
        /// <remarks>
        /// Never throws: exceptions are surfaced as warnings and <c>null</c> is returned,
        /// consistent with the other data gathering helpers.
        /// </remarks>
        private WindowsAutopilotTemplate? WindowsAutopilotProfilesDefaultTemplate(int orgId)
        {
            try
            {
                // The async call runs on the thread pool and is waited on with Result, so this
                // helper stays synchronous; its failures arrive wrapped in an AggregateException,
                // which the catch also takes.
                return Task.Run(async () =>
                    await _windowsAgentController.Value.GetWindowsAutopilotTemplateDefault(orgId)).Result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(WindowsAutopilotProfilesDefaultTemplate)} for org id:{orgId}. Details: {ex}");
            }

            return null;
        }

        #endregion

        #region EMS Compliance Report - Common data

        /// <summary>
        /// Gets the Number of devices configured in Intune.
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <returns></returns>
        private int GetNumberOfDevicesConfiguredInIntune(int orgItemId)
        {
            try
            {
                // The two counts are fetched one after the other, each waited on synchronously,
                // and added together.
                var numberOfDevicesTask = AsyncUtils.RunSync(() =>
                    _microsoftOnlineServiceController.Value.GetOrganizationIntuneConfiguredDevicesCount(orgItemId, true));

                var numberOfAgentlessDevicesTask = AsyncUtils.RunSync(() =>
                    _microsoftOnlineServiceController.Value.GetOrganizationIntuneConfiguredAgentlessDevicesCount(orgItemId, true));

                return numberOfDevicesTask + numberOfAgentlessDevicesTask;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetNumberOfDevicesConfiguredInIntune)} for org id: {orgItemId}. Details: {ex}");
            }

            // On failure the count is 0, so a failed lookup cannot be told apart from a tenant
            // with no devices.
            return 0;
        }

        #endregion

        #region EMS Compliance Report - Exchange data

        /// <summary>
        /// Whether the tenant has Direct Send enabled in Exchange Online.
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private bool? GetO365DirectSendEnabled(int orgId)
        {
            // Stays null when the lookup fails, so the report can tell "unknown" apart from false.
            bool? result = null;

            try
            {
                result = _exchangeOnlineController.Value.IsOrganizationDirectSendEnabled(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetO365DirectSendEnabled)} for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Gets the Standard Protection configuration status data to generate EMS Compliance Report.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="microsoft365SecuritySettings"></param>
        /// <returns></returns>
        private EMSComplianceStandardProtectionData? GetStandardProtectionData(int orgId,
            EsOrganizationMicrosoft365SecuritySettingsModel microsoft365SecuritySettings)
        {
            // Null settings and a disabled feature are treated the same way: no data and no remote
            // call.
            if (microsoft365SecuritySettings == null || !microsoft365SecuritySettings.StandardProtectionEnabled)
                return null;

            try
            {
                var protectionConfigs = new EsEoStandardProtectionPolicyConfigs
                {
                    TargetedUsersToProtect = microsoft365SecuritySettings.StandardProtectionTargetedUsersToProtect,
                    TargetedDomainsToProtect = microsoft365SecuritySettings.StandardProtectionTargetedDomainsToProtect,
                    ExcludedSenders = microsoft365SecuritySettings.StandardProtectionExcludedSenders,
                    ExcludedDomains = microsoft365SecuritySettings.StandardProtectionExcludedDomains,
                };

                return new EMSComplianceStandardProtectionData
                {
                    IsConfigured = _exchangeOnlineController.Value.Microsoft365SecurityStandardProtectionSettingsIsConfigured(orgId,
                        protectionConfigs, true),
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: Get Standard Protection Data for org id:{orgId}. " +
                    $"Details: {ex}");
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Formats a configured/enforced setting state for display in the report.
        /// </summary>
        /// <param name="configured">Whether the setting is configured.</param>
        /// <param name="effective">Whether the configured setting is enforced.</param>
        /// <returns>"No", "Yes", or "Yes" with a note that it is not enforced.</returns>
        private static string FormatEnforcementState(bool configured, bool effective)
        {
            // The enforcement flag is only looked at when the setting is configured.
            if (!configured)
                return "No";
            if (!effective)
                return "Yes (not enforced - tenant application is read-only)";
            return "Yes";
        }
    }
}
