/*
 * Turns Windows Defender security recommendations collected per organization into an Excel report,
 * and filters that data for admin reports. GetSecurityRecommendationsReportData fetches
 * recommendations through the Microsoft online services controller and converts them using
 * severity thresholds; the internal path can also attach a ConnectWise ticket number and status.
 * GenerateSecurityRecommendationsReport flattens each organization's recommendations into string
 * rows, sorts them and builds a header row plus one multi-line row per recommendation. It colours
 * each row by severity and hands everything to the Exchange server controller's workbook
 * generator. Failures while gathering or flattening data are logged through the task manager and
 * swallowed, so callers get partial or empty data instead of exceptions. The remaining helpers
 * turn enum values and camel-case strings into readable labels.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Task = System.Threading.Tasks.Task;
using DocumentFormat.OpenXml;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        #region Private methods...

        /// <summary>
        /// Maps each risk event type to a fixed display label; any value without its own arm falls
        /// back to its enum name through ToString.
        /// </summary>
        private string FormatRiskyUserRiskEventTypeEnum(RiskDetectionRiskEventTypeEnum value)
        {
            return value switch
            {
                RiskDetectionRiskEventTypeEnum.None => "None",
                RiskDetectionRiskEventTypeEnum.UnlikelyTravel => "Unlikely travel",
                RiskDetectionRiskEventTypeEnum.AnonymousIPAddress => "Anonymous IP address",
                RiskDetectionRiskEventTypeEnum.MaliciousIPAddress => "Malicious IP address",
                RiskDetectionRiskEventTypeEnum.UnfamiliarFeatures => "Unfamiliar features",
                RiskDetectionRiskEventTypeEnum.InfectedIPAddress => "Malware infected IP address",
                RiskDetectionRiskEventTypeEnum.SuspiciousIPAddress => "Suspicious IP address",
                RiskDetectionRiskEventTypeEnum.LeakedCredentials => "Leaked credentials",
                RiskDetectionRiskEventTypeEnum.InvestigationsThreatIntelligence => "Investigations threat intelligence",
                RiskDetectionRiskEventTypeEnum.GenericAdminConfirmedUserCompromised => "Generic admin confirmed user compromised",
                RiskDetectionRiskEventTypeEnum.MCASImpossibleTravel => "Mcas impossible travel",
                RiskDetectionRiskEventTypeEnum.MCASSuspiciousInboxManipulationRules => "Mcas suspicious inbox manipulation rules",
                RiskDetectionRiskEventTypeEnum.InvestigationsThreatIntelligenceSigninLinked => "Investigations threat intelligence signin linked",
                RiskDetectionRiskEventTypeEnum.MaliciousIPAddressValidCredentialsBlockedIP => "Malicious IP address valid credentials blocked IP",
                RiskDetectionRiskEventTypeEnum.Generic => "Generic",
                RiskDetectionRiskEventTypeEnum.AdminConfirmedUserCompromised => "Admin confirmed user compromised",
                RiskDetectionRiskEventTypeEnum.PasswordSpray => "Password Spray",
                RiskDetectionRiskEventTypeEnum.AttemptedPrivilegedAccess => "Attempted privileged access",
                _ => value.ToString()
            };
        }

        /// <summary>
        /// Formats a parsed enum wrapper in three ways: a null wrapper gives an empty string, and a
        /// parsed EnumValue goes to the overload taking the enum itself. Otherwise the raw Value
        /// text is shown, or "None" when that is also null.
        /// </summary>
        private string FormatRiskDetectionTimingTypeEnum(EnumParsedValueModel<RiskDetectionTimingTypeEnum> data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            return data.EnumValue.HasValue ? FormatRiskDetectionTimingTypeEnum(data.EnumValue.Value) : data.Value ?? "None";
        }

        private string FormatRiskDetectionActivityEnum(EnumParsedValueModel<RiskDetectionActivityEnum> data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            return data.EnumValue.HasValue ? FormatRiskDetectionActivityEnum(data.EnumValue.Value) : data.Value ?? "None";
        }

        /// <summary>
        /// Same three-way rule again, delegating a parsed value to the overload that takes the
        /// token issuer enum.
        /// </summary>
        private string FormatRiskDetectionTokenIssuerTypeEnum(EnumParsedValueModel<RiskDetectionTokenIssuerTypeEnum> data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            return data.EnumValue.HasValue ? FormatRiskDetectionTokenIssuerTypeEnum(data.EnumValue.Value) : data.Value ?? "None";
        }

        /// <summary>
        /// Same rule, delegating a parsed value to the label switch above; a wrapper whose parse
        /// failed but whose raw text is set shows that text unchanged.
        /// </summary>
        private string FormatRiskyUserRiskEventTypeEnum(EnumParsedValueModel<RiskDetectionRiskEventTypeEnum> data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            return data.EnumValue.HasValue ? FormatRiskyUserRiskEventTypeEnum(data.EnumValue.Value) : data.Value ?? "None";
        }

        private string FormatStringByCapitalLetters(string value)
        {
            // Null, empty or whitespace-only input returns an empty string instead of being split.
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // The pattern matches the empty position before each uppercase letter except at the
            // start. So "PasswordSpray" splits into "Password" and "Spray" and joins as "Password
            // Spray", while a run of capitals splits per letter, so "MCAS" becomes "M C A S".
            var spacedScope = Regex.Split(value, "(?<!^)(?=[A-Z])");
            return string.Join(" ", spacedScope);
        }


        /// <summary>
        /// Only the Group scope with a non-empty group list gets names appended; every other scope,
        /// or Group with null or no groups, returns just the enum name.
        /// </summary>
        private string FormatMDMApplicationUserScope(MdmApplicationUserScope scope, List<UserAdInfoModel> groups)
        {
            if (scope == MdmApplicationUserScope.Group && groups != null && groups.Any())
            {
                // Each group shows its DisplayName, or its Id when the name is null, and the names
                // are sorted before joining. So groups named "Sales" and "Admins" give "Group
                // (Admins, Sales)".
                var groupDisplayNames = string.Join(", ", groups.Select(x => x.DisplayName ?? x.Id).OrderBy(x => x).ToArray());
                return $"{scope} ({groupDisplayNames})";
            }

            return scope.ToString();
        }

        /// <summary>
        /// Builds the admin view of the report data. Entries without recommendations are skipped,
        /// and for the rest only recommendations whose severity has its matching ...Disabled
        /// setting set to false are kept.
        /// </summary>
        public List<EmsComplianceReportData> FilterSecurityReommendationsReportDataForAdmins(List<EmsComplianceReportData> emsComplianceReportData)
        {
            if (emsComplianceReportData == null || !emsComplianceReportData.Any())
            {
                return new List<EmsComplianceReportData>();
            }
            List<EmsComplianceReportData> filteredEmsComplianceReportData = new List<EmsComplianceReportData>();
            foreach (var data in emsComplianceReportData)
            {
                var recommendations = data.SecurityRecommendationsReportData?.Recommendations;
                if (recommendations == null || !recommendations.Any())
                {
                    continue;
                }

                // AzureSecuritySettings is read without a null check, so every entry that has
                // recommendations must carry settings.
                var azureSecuritySettings = data.AzureSecuritySettings;
                // Check whether any settings are enabled
                if (!azureSecuritySettings.EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled ||
                    !azureSecuritySettings.EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled ||
                    !azureSecuritySettings.EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled)
                {
                    // Filter the recommendations
                    var filteredRecommendations = recommendations.Where(r =>
                        (!azureSecuritySettings.EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled && r.Severity == EMSSecurityRecommendationSeverityEnum.High) ||
                        (!azureSecuritySettings.EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled && r.Severity == EMSSecurityRecommendationSeverityEnum.Medium) ||
                        (!azureSecuritySettings.EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled && r.Severity == EMSSecurityRecommendationSeverityEnum.Low)
                    ).ToList();

                    // An entry whose recommendations all fall in excluded severities adds nothing,
                    // and when all three flags are true the entry is dropped before any filtering.
                    // For example, with only the High flag false, an entry holding one High and
                    // two Low items yields a copy holding just the High one.
                    if (filteredRecommendations.Any())
                    {
                        // Create a new object to avoid modifying the original reference
                        var newData = new EmsComplianceReportData
                        {
                            Organization = data.Organization,
                            PackageOwner = data.PackageOwner,
                            SecurityRecommendationsReportData = new EMSSecurityRecommendationsReportData
                            {
                                Recommendations = filteredRecommendations
                            }
                        };
                        // The copy carries only Organization, PackageOwner and the filtered list.
                        // AzureSecuritySettings and any other report sections are left at their
                        // defaults, so callers must not expect them on the returned entries.
                        filteredEmsComplianceReportData.Add(newData);
                    }
                }
            }
            // Returned entries are new objects in input order; the input list and its entries are
            // not changed.
            return filteredEmsComplianceReportData;
        }
        #endregion

        #region Public methods...


        /// <summary>
        /// Rows are sorted by customer username, then by organization name, before row indexes are
        /// assigned, so the sheet order follows that sort and not the input order.
        /// </summary>
        public byte[] GenerateSecurityRecommendationsReport(List<EmsComplianceReportData> emsComplianceReportData, bool includeConnectWiseColumns)
        {
            var securityRecommendationsExcelData = PrepareSecurityRecommendationReportExcelData(emsComplianceReportData)
                .OrderBy(c => c.CustomerUsername).ThenBy(c => c.OrganizationName)
                .ToList();
            // The graphics surface and font are obtained once and passed with the text to every
            // row builder for its size calculations.
            var graphics = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
            var font = _exchangeServerController.Value.GetSimpleFont();

            // Row indexes are 1-based: the header takes row 1 and each data row takes the next
            // index through the post-increment, so three recommendations fill rows 2 to 4.
            uint currentRowIndex = 1;
            List<string> reportColumnsHeaders = new List<string>()
            {
                "Customer",
                "Customer Name",
                "Organization Name",
                "Security Recommendation",
                "Weaknesses",
                "Recommendation Category",
                "Related Component",
                "Vendor Name",
                "Exploit Available",
                "Has Known Threats",
                "Has Associated Alerts",
                "Exposed Machines",
                "Total Machines",
                "Status",
                "Remediation Type",
                "Exposure Score Impact",
                "Configuration Score Impact"
            };
            // The two ConnectWise headers are appended last, matching the two values appended to
            // each data row below. Headers and row values must stay in the same order and count or
            // the columns will shift.
            if (includeConnectWiseColumns)
            {
                reportColumnsHeaders.Add("ConnectWise - Ticket Number");
                reportColumnsHeaders.Add("ConnectWise - Ticket Status");
            }

            // The sizes list produced here is the one each data row's sizes are merged with and
            // the one finally passed to the workbook builder.
            var headerRow = _exchangeServerController.Value.SingleRow(graphics, font,
                out var headerRowCalculatedColumnSizesInPixels, currentRowIndex++,
                reportColumnsHeaders.ToArray());

            var dataRows = new List<Row>();
            foreach (var data in securityRecommendationsExcelData)
            {
                var reportDataRowValues = new List<string>()
                {
                    data.CustomerUsername,
                    data.CustomerName,
                    data.OrganizationName,
                    data.SecurityRecommendation,
                    data.Weaknesses,
                    data.RecommendationCategory,
                    data.RelatedComponent,
                    data.VendorName,
                    data.HasExploit,
                    data.HasKnownThreats,
                    data.HasAssociatedAlerts,
                    data.ExposedMachines,
                    data.TotalMachines,
                    data.Status,
                    data.RemediationType,
                    data.ExposureScoreImpact,
                    data.ConfigurationScoreImpact
                };
                if (includeConnectWiseColumns)
                {
                    reportDataRowValues.Add(data.ConnectWiseTicketNumber);
                    reportDataRowValues.Add(data.ConnectWiseTicketStatus);
                }
                // Data rows use the multi-line cell builder, unlike the header row, and produce
                // their own column sizes for this row.
                var dataRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphics, font,
                    out var dataRowColumnsCalculatedSizesInPixels, currentRowIndex++,
                    reportDataRowValues.ToArray()
                );
                // Each row's sizes are given to MergeColumnInfo together with the header's sizes
                // list, which is the only sizes list passed on to GenerateExcelReportGeneral.
                _exchangeServerController.Value.MergeColumnInfo(headerRowCalculatedColumnSizesInPixels, dataRowColumnsCalculatedSizesInPixels);
                
                // Colouring uses the raw severity enum kept in SeverityNotFormatted, since none of
                // the string columns carries the severity.
                PopulateRowStyleForSecurityRecommendationsSeverity(dataRow, data.SeverityNotFormatted);
                
                dataRows.Add(dataRow);
            }
            // The sheet is named "Security recommendations"; with no recommendations the workbook
            // still gets the header row and an empty set of data rows.
            return _exchangeServerController.Value.GenerateExcelReportGeneral("Security recommendations",
                headerRow, dataRows.ToArray(), headerRowCalculatedColumnSizesInPixels);
        }

        /// <summary>
        /// Public entry point that never requests ConnectWise data: it passes false and a null
        /// client, so the ticket fields stay unset for data fetched this way.
        /// </summary>
        public EMSSecurityRecommendationsReportData GetSecurityRecommendationsReportData(int packageId, int orgId,
            EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds)
        {
            return GetSecurityRecommendationsReportDataInternal(packageId, orgId, securityRecommendationsSeverityThresholds, false, null);
        }
        #endregion

        #region Private methods...
        
        /// <summary>
        /// Applies one style index to every cell of the row; severities without a colour leave the
        /// row's cells untouched.
        /// </summary>
        private void PopulateRowStyleForSecurityRecommendationsSeverity(Row dataRow, EMSSecurityRecommendationSeverityEnum severity)
        {
            var styleIndex = CalculateRowStyleForSecurityRecommendationsSeverity(severity);
            if (styleIndex == null)
                return;
            foreach (Cell cell in dataRow.Elements<Cell>())
            {
                cell.StyleIndex = styleIndex;
            }
        }
        
        /// <summary>
        /// High, Medium and Low map to red, orange and yellow background styles; any other severity
        /// returns null, which the caller treats as no styling.
        /// </summary>
        private UInt32Value CalculateRowStyleForSecurityRecommendationsSeverity(EMSSecurityRecommendationSeverityEnum severity)
        {
            return severity switch
            {
                EMSSecurityRecommendationSeverityEnum.High => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_RED_BACKGROUND,
                EMSSecurityRecommendationSeverityEnum.Medium => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_ORANGE_BACKGROUND,
                EMSSecurityRecommendationSeverityEnum.Low => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_YELLOW_BACKGROUND,
                _ => null
            };
        }
        
        /// <summary>
        /// Flattens each organization's recommendations into one string-valued record per
        /// recommendation, repeating the customer and organization columns on every record.
        /// </summary>
        private List<EMSSecurityRecommendationsReportExcelData> PrepareSecurityRecommendationReportExcelData(
            List<EmsComplianceReportData> emsComplianceReportData)
        {
            var result = new List<EMSSecurityRecommendationsReportExcelData>();

            // The input list itself must not be null, because it is enumerated directly.
            foreach (var emsComplianceData in emsComplianceReportData)
            {
                // Each organization is handled in its own try block, so a failure such as a null
                // PackageOwner is logged and the loop moves on. Records already added for that
                // organization before the failure stay in the result.
                try
                {
                    var securityRecommendations = emsComplianceData.SecurityRecommendationsReportData?.Recommendations;
                    if (securityRecommendations == null || !securityRecommendations.Any())
                    {
                        continue;
                    }

                    var customerUserName = emsComplianceData.PackageOwner.UserName;
                    // Null first or last names become empty strings around a single space, so a
                    // first name "Ana" with no last name gives "Ana " and two null names give " ".
                    var customerName = (emsComplianceData.PackageOwner.FirstName ?? string.Empty) + " "
                                       + (emsComplianceData.PackageOwner.LastName ?? string.Empty);
                    // The organization display name is looked up once per organization and shared
                    // by all of its records.
                    var organizationName =
                        _organizationController.Value.GetOrganizationDisplayNameForReports(emsComplianceData.Organization.Id);

                    foreach (var securityRecommendation in securityRecommendations)
                    {
                        var excelData = new EMSSecurityRecommendationsReportExcelData
                        {
                            CustomerUsername = customerUserName,
                            CustomerName = customerName,
                            OrganizationName = organizationName
                        };

                        excelData.SecurityRecommendation = securityRecommendation.RecommendationName ?? string.Empty;
                        excelData.Weaknesses = securityRecommendation.Weaknesses.ToString();
                        excelData.RecommendationCategory =
                            WindowsDefenderRecommendationHelper.FormatSecurityRecommendationCategory(securityRecommendation);
                        excelData.RelatedComponent = securityRecommendation.RelatedComponent ?? string.Empty;
                        excelData.VendorName = securityRecommendation.Vendor ?? string.Empty;
                        excelData.HasExploit = securityRecommendation.PublicExploit ? "Yes" : "No";
                        // Known threats shows Yes only when the AssociatedThreats list is non-null
                        // and holds at least one item.
                        excelData.HasKnownThreats = securityRecommendation.AssociatedThreats != null && securityRecommendation.AssociatedThreats.Any() ? "Yes" : "No";
                        excelData.HasAssociatedAlerts = securityRecommendation.ActiveAlert ? "Yes" : "No";
                        excelData.ExposedMachines = securityRecommendation.ExposedMachinesCount.ToString();
                        excelData.TotalMachines = securityRecommendation.TotalMachineCount.ToString();
                        excelData.Status = securityRecommendation.Status ?? string.Empty;
                        excelData.RemediationType =
                            WindowsDefenderRecommendationHelper.FormatSecurityRecommendationRemediationType(securityRecommendation.RemediationType);
                        // Both score impacts use fixed-point format with two decimals and the
                        // current culture's decimal separator, so 3.14159 prints as 3.14 and 2
                        // prints as 2.00.
                        excelData.ExposureScoreImpact = securityRecommendation.ExposureImpact.ToString("F2");
                        excelData.ConfigurationScoreImpact = securityRecommendation.ConfigScoreImpact.ToString("F2");
                        excelData.SeverityNotFormatted = securityRecommendation.Severity;
                        // A missing ticket number becomes an empty cell instead of text, and a
                        // null status likewise falls back to empty.
                        excelData.ConnectWiseTicketNumber = securityRecommendation.ConnectWiseTicketNumber == null ?
                            string.Empty : securityRecommendation.ConnectWiseTicketNumber.Value.ToString();
                        excelData.ConnectWiseTicketStatus = securityRecommendation.ConnectWiseTicketStatus ?? string.Empty;

                        result.Add(excelData);
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e, $"Error on PrepareSecurityRecommendationReportExcelData for org id:{emsComplianceData.Organization.Id}");
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers recommendations only when the package has a MicrosoftOnlineServices service id
        /// other than 0 and the organization's O365 settings are set up; otherwise the returned
        /// object stays empty.
        /// </summary>
        private EMSSecurityRecommendationsReportData GetSecurityRecommendationsReportDataInternal(int packageId, int orgId,
            EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds, 
            bool includeConnectWiseInfo, ConnectWiseApiClient connectWiseApiClient)
        {
            _taskManager.Write($"Start GetSecurityRecommendationsReportData for org id:{orgId}.");
            var result = new EMSSecurityRecommendationsReportData();
            // Any exception inside is logged as a warning and swallowed, so callers get the result
            // object instead of an exception, possibly with Recommendations left unset.
            try
            {
                
                var mpsIsActive = _packageController.Value.GetPackageServiceId(packageId,
                    "MicrosoftOnlineServices") != 0;
                if (mpsIsActive && _organizationController.Value.IsO365SettingsSetUp(orgId))
                {
                    var securityRecommendations = GetWindowsDefenderRecommendations(orgId);
                    // A null or empty list leaves Recommendations unset instead of assigning an
                    // empty list.
                    if (securityRecommendations != null && securityRecommendations.Any())
                    {
                        result.Recommendations = BuildEMSSecurityRecommendationsData(orgId,
                            securityRecommendations, securityRecommendationsSeverityThresholds, includeConnectWiseInfo,
                            connectWiseApiClient);
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteWarning($"Warning: GetSecurityRecommendationsReportData for org id:{orgId}. Details: {e}");
            }
            finally
            {
                // The end log is written in finally so every start log has a matching end log,
                // even after a failure.
                _taskManager.Write($"End GetSecurityRecommendationsReportData for org id:{orgId}");
            }
            return result;
        }


        /// <summary>
        /// Requests recommendations with the Active status. If the controller throws, the error is
        /// logged and the empty list created above is returned, so callers see no recommendations
        /// instead of an error.
        /// </summary>
        private List<WindowsDefenderRecommendation> GetWindowsDefenderRecommendations(int orgId)
        {
            var securityRecommendations = new List<WindowsDefenderRecommendation>();
            try
            {
                securityRecommendations = this._microsoftOnlineServiceController.Value.GetWindowsDefenderRecommendations(orgId, WindowsDefenderRecommendationStatusEnum.Active, true);
            }
            catch (Exception e)
            {
                _taskManager.WriteWarning($"Warning: GetWindowsDefenderRecommendations for org id:{orgId}. Details: {e}");
            }
            return securityRecommendations;
        }

        private List<EMSSecurityRecommendation> BuildEMSSecurityRecommendationsData(int orgId,
            List<WindowsDefenderRecommendation> windowsDefenderRecommendations,
            EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds, 
            bool includeConnectWiseInfo, ConnectWiseApiClient connectWiseApiClient)
        {
            // A null input returns null, not an empty list.
            if (windowsDefenderRecommendations == null)
            {
                return null;
            }
            // Severity thresholds are applied inside the controller's
            // BuildEMSSecurityRecommendations; this method only decides whether ConnectWise data
            // is added afterwards.
            var securityRecommendations =
                this._microsoftOnlineServiceController.Value.BuildEMSSecurityRecommendations(windowsDefenderRecommendations, securityRecommendationsSeverityThresholds);
            // ConnectWise data is added only when the caller asks for it and supplies a client; if
            // either is missing, the ticket fields stay unset.
            if (includeConnectWiseInfo && connectWiseApiClient != null)
            {
                PopulateEMSSecurityRecommendationByConnectWiseInfo(orgId, securityRecommendations, connectWiseApiClient);
            }
            return securityRecommendations;
        }

        /// <summary>
        /// Fills ticket number and status in place on the given recommendation objects. It uses one
        /// batch lookup of stored ConnectWise links by recommendation id, then one ticket-status
        /// call per linked recommendation.
        /// </summary>
        private void PopulateEMSSecurityRecommendationByConnectWiseInfo(int orgId,
            List<EMSSecurityRecommendation> securityRecommendations, ConnectWiseApiClient connectWiseApiClient)
        {
            _taskManager.Write($"Start populate security recommendations by ConnectWise Info. Org Id:{orgId}.");
            // The outer try covers the batch lookup, so a failure there leaves every
            // recommendation without ticket data. The inner try isolates each recommendation, so
            // one failed status call does not stop the rest.
            try
            {
                var recommendationIds = securityRecommendations.Select(x => x.Id).ToList();
                var securityRecommendationsData =
                    _connectWiseController.Value.GetConnectWiseSecurityRecommendations(orgId, recommendationIds);
                foreach (var securityRecommendation in securityRecommendations)
                {
                    try
                    {
                        // If several stored links share the same recommendation id, only the first
                        // one found is used.
                        var connectWiseSecurityRecommendation = securityRecommendationsData.FirstOrDefault(x =>
                            x.WindowsDefenderRecommendationId == securityRecommendation.Id);

                        if (connectWiseSecurityRecommendation != null)
                        {
                            securityRecommendation.ConnectWiseTicketNumber = connectWiseSecurityRecommendation.TicketId;
                            // A null ticket status from the client leaves the status null instead
                            // of throwing, because of the null-conditional access.
                            securityRecommendation.ConnectWiseTicketStatus = connectWiseApiClient.GetTicketStatus(connectWiseSecurityRecommendation.TicketId)?.Name;
                        }
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteWarning($"Warning: PopulateEMSSecurityRecommendationByConnectWiseInfo. OrgId:{orgId}. " +
                            $"SecurityRecommendationId:{securityRecommendation.Id}. Details: {e}");
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteWarning($"Warning: PopulateEMSSecurityRecommendationByConnectWiseInfo. OrgId:{orgId}. " +
                    $"Details: {e}");
            }
        }
        #endregion

        #region Public methods...

        /// <summary>
        /// Keeps the entries whose EmsSettingsHideIncidentsFromAdminReportDisabled flag is false,
        /// in input order. Unlike the security recommendations filter, it returns the same entry
        /// objects, not copies.
        /// </summary>
        public List<EmsComplianceReportData> FilterIncidentsReportDataForAdmins(List<EmsComplianceReportData> emsComplianceReportData)
        {
            if (emsComplianceReportData == null || !emsComplianceReportData.Any())
            {
                return new List<EmsComplianceReportData>();
            }

            // AzureSecuritySettings is read on every entry without a null check, so each entry
            // must carry settings.
            return emsComplianceReportData
                .Where(d => !d.AzureSecuritySettings.EmsSettingsHideIncidentsFromAdminReportDisabled).ToList();
        }
        #endregion
    }
}
