/*
 * Collects and lays out the risk data for the EMS compliance Excel report: risky users, risk
 * detections and risky sign-ins for each organization. GetRiskyUsersReportData fetches the three
 * lists through the Microsoft Online service controller. It keeps only items whose user has a
 * ticket record marked risky in the database. The Prepare methods turn each organization's lists
 * into flat string rows that carry customer and organization names. The Generate methods sort
 * those rows and build header and data rows through the Exchange server controller, then return a
 * named sheet model. The small Format helpers turn enum values into display labels.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Turns each organization's risky users into one row per user. An entry is skipped before
        /// any lookup when its report data is null, or its list is null or empty. The customer and
        /// organization fields are worked out once per organization and copied into each of its
        /// rows. If anything throws, the error goes to the task manager and the loop moves on to
        /// the next organization. Rows already added for the failing organization stay in the
        /// result.
        /// </summary>
        private List<EMSRiskyUsersReportExcelData> PrepareRiskyUsersReportExcelData(List<EmsComplianceReportData> emsComplianceReportData)
        {
            List<EMSRiskyUsersReportExcelData> result = new List<EMSRiskyUsersReportExcelData>();
            foreach (var ecrd in emsComplianceReportData)
            {
                try
                {
                    var riskyUserList = ecrd.RiskyUsersReportData?.RiskyUsers;
                    if (riskyUserList == null || riskyUserList.Count == 0)
                    {
                        continue;
                    }
                    string customerUsername = ecrd.PackageOwner.UserName;
                    // A null first or last name becomes empty, so the space is always there. For
                    // example, FirstName "Ana" with LastName null gives "Ana ".
                    string customerName = (ecrd.PackageOwner.FirstName ?? string.Empty) + " " + (ecrd.PackageOwner.LastName ?? string.Empty);
                    // The organization is cast to ServiceProviderItem to reach its Id. A failed
                    // cast or a failed display-name lookup falls into the catch below, and this
                    // organization gets no rows.
                    string organizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(((ServiceProviderItem)ecrd.Organization).Id);

                    foreach (var item in riskyUserList)
                    {
                        // Labels come from extension methods, and IsProcessing maps to "In
                        // progress" or "None". RiskLastUpdatedDateTime keeps the raw value next to
                        // the "G" string, which is formatted with the current culture.
                        var reportItem = new EMSRiskyUsersReportExcelData
                        {
                            CustomerUsername = customerUsername,
                            CustomerName = customerName,
                            OrganizationName = organizationName,
                            UserDisplayName = item.UserDisplayName ?? string.Empty,
                            UserPrincipalName = item.UserPrincipalName ?? string.Empty,
                            RiskState = item.RiskState.FormatRiskyUserRiskStateEnum(),
                            RiskLevel = item.RiskLevel.FormatRiskyUserRiskLevelEnum(),
                            RiskDetail = item.RiskDetail.FormatRiskyUserRiskDetailEnum(),
                            RiskLastUpdated = item.RiskLastUpdatedDateTime.ToString("G"), // G - General,
                            RiskStatus = item.FormatRiskyUserStatus(),
                            RiskProcessingState = item.IsProcessing ? "In progress" : "None",
                            RiskLastUpdatedDateTime = item.RiskLastUpdatedDateTime
                        };
                        result.Add(reportItem);
                    }

                }
                catch (Exception ex)
                {
                    // The org id in the message comes from the same cast as above. If that cast
                    // was what failed, building this message throws again.
                    _taskManager.WriteError(ex, $"Error on {nameof(PrepareRiskyUsersReportExcelData)} for org id:{((ServiceProviderItem)ecrd.Organization).Id}");
                }
            }

            // The list is in input order; nothing here sorts it.
            return result;
        }
        /// <summary>
        /// Builds the "Risk Detections" sheet. Rows are ordered by customer username, then
        /// organization name, then newest detection first. The newest-first step uses the raw
        /// DetectionTimeDateTime, because culture-formatted date text does not in general sort by
        /// time. The header takes row index 1 and data rows follow it in sorted order, so the
        /// indexes are contiguous.
        /// </summary>
        private GenerateExcelReportGeneralSheetModel GenerateRiskDetectionsReportSheet(List<EmsComplianceReportData> emsComplianceReportData)
        {
            var riskDetentionsReportExcelDataList = PrepareRiskDetectionsReportExcelData(emsComplianceReportData)
                .OrderBy(c => c.CustomerUsername)
                .ThenBy(c => c.OrganizationName)
                .ThenByDescending(c => c.DetectionTimeDateTime)
                .ToList();

            // The same graphics and font objects are passed to the header call and to every data
            // row call. Every row is therefore handled on the same basis.
            var g = _exchangeServerController.Value.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
            var font = _exchangeServerController.Value.GetSimpleFont();

            // row index on the same sheet- increment for each new row
            uint rowIndex = 1;

            // Passing rowIndex++ gives the header index 1 and leaves 2 for the first data row. The
            // columnInfo returned for the header then collects the column info of every data row.
            var headerRow = _exchangeServerController.Value.SingleRow(g, font, out var columnInfo, rowIndex++,
                new[] {"Customer", "Customer Name", "Organization Name", "Detection Time", "Activity Time", "Detection Last Updated", 
                    "User Display Name", "User Principal Name", "IP Address", "Location", "Detection Type", "Detection Timing", 
                    "Activity", "Source", "Risk State", "Risk Level","Token Issuer Type", 
                    "Request ID", "Correlation ID", "Risk Detail" });

            var dataRows = new List<Row>();
            foreach (var reportItem in riskDetentionsReportExcelDataList)
            {
                // The values must stay in the same order as the 20 header titles. Adding or moving
                // a column means changing both arrays at the same position. Data rows use the
                // multi-line cell variant, while the header uses SingleRow.
                var dataRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(g, font, out var currentColumnInfo, rowIndex++,
                    new[]{reportItem.CustomerUsername, reportItem.CustomerName, reportItem.OrganizationName, 
                        reportItem.DetectionTime, reportItem.ActivityTime, reportItem.DetectionLastUpdated, 
                        reportItem.UserDisplayName, reportItem.UserPrincipalName, reportItem.IPAddress, 
                        reportItem.Location, reportItem.DetectionType, reportItem.DetectionTiming,
                        reportItem.Activity, reportItem.Source, reportItem.RiskState, reportItem.RiskLevel,
                        reportItem.TokenIssuerType, reportItem.RequestId, reportItem.CorrelationId, 
                        reportItem.RiskDetail });
                // Merging after each row means the final columnInfo covers the header and all data
                // rows. With no detections it holds only the header's info.
                _exchangeServerController.Value.MergeColumnInfo(columnInfo, currentColumnInfo);
                dataRows.Add(dataRow);
            }

            // DataRows is empty when no organization had detections, so the sheet then carries
            // only the header.
            return new GenerateExcelReportGeneralSheetModel()
            {
                SheetName = "Risk Detections",
                HeaderRow = headerRow,
                DataRows = dataRows.ToArray(),
                ColumnInfo = columnInfo
            };
        }
        /// <summary>
        /// Builds one row per risk detection in the same way as the risky-users method: empty or
        /// missing lists are skipped, and a failure is logged for that organization alone. The
        /// detected and activity times are always formatted. A null LastUpdatedDateTime gives an
        /// empty cell.
        /// </summary>
        private List<EMSRiskDetectionsReportExcelData> PrepareRiskDetectionsReportExcelData(List<EmsComplianceReportData> emsComplianceReportData)
        {
            var result = new List<EMSRiskDetectionsReportExcelData>();
            foreach (var ecrd in emsComplianceReportData)
            {
                try
                {
                    var riskDetectionList = ecrd.RiskyUsersReportData?.RiskDetections;
                    if (riskDetectionList == null || riskDetectionList.Count == 0)
                    {
                        continue;
                    }
                    string customerUsername = ecrd.PackageOwner.UserName;
                    string customerName = (ecrd.PackageOwner.FirstName ?? string.Empty) + " " + (ecrd.PackageOwner.LastName ?? string.Empty);
                    string organizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(((ServiceProviderItem)ecrd.Organization).Id);

                    foreach (var item in riskDetectionList)
                    {
                        // Location joins city, state and country or region with ", " and drops
                        // blank parts. For example, City "Oslo", State null and CountryOrRegion
                        // "NO" give "Oslo, NO". If all parts are blank, the result is empty, the
                        // same as a missing Location. DetectionTimeDateTime is the raw value the
                        // sheet sorts on.
                        var reportItem = new EMSRiskDetectionsReportExcelData
                        {
                            CustomerUsername = customerUsername,
                            CustomerName = customerName,
                            OrganizationName = organizationName,
                            DetectionTime = item.DetectedDateTime.ToString("G"), // G - General,
                            ActivityTime = item.ActivityDateTime.ToString("G"),
                            DetectionLastUpdated = item.LastUpdatedDateTime?.ToString("G") ?? string.Empty,
                            UserDisplayName = item.UserDisplayName ?? string.Empty,
                            UserPrincipalName = item.UserPrincipalName ?? string.Empty,
                            IPAddress = item.IpAddress ?? string.Empty,
                            Location = item.Location is not null
                                ? string.Join(", ", new[] { item.Location.City, item.Location.State, item.Location.CountryOrRegion }.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray())
                                : string.Empty,
                            DetectionType = FormatRiskyUserRiskEventTypeEnum(item.RiskEventType),
                            DetectionTiming = FormatRiskDetectionTimingTypeEnum(item.DetectionTimingType),
                            Activity = FormatRiskDetectionActivityEnum(item.Activity),
                            Source = FormatStringByCapitalLetters(item.Source),
                            RiskState = item.RiskState.FormatRiskyUserRiskStateEnum(),
                            RiskLevel = item.RiskLevel.FormatRiskyUserRiskLevelEnum(),
                            TokenIssuerType = FormatRiskDetectionTokenIssuerTypeEnum(item.TokenIssuerType),
                            RequestId = item.RequestId ?? string.Empty,
                            CorrelationId = item.CorrelationId ?? string.Empty,
                            RiskDetail = item.RiskDetail.FormatRiskyUserRiskDetailEnum(),
                            DetectionTimeDateTime = item.DetectedDateTime
                        };
                        result.Add(reportItem);
                    }

                }
                catch (Exception ex)
                {
                    // The error is logged and the next organization is processed, so one bad
                    // organization does not stop the sheet.
                    _taskManager.WriteError(ex, $"Error on {nameof(PrepareRiskDetectionsReportExcelData)} for org id:{((ServiceProviderItem)ecrd.Organization).Id}");
                }
            }

            return result;
        }
        /// <summary>
        /// Builds the "Risky Sign-Ins" sheet with 30 columns. Rows are sorted by customer username,
        /// then organization name, then newest sign-in first. The newest-first step uses the raw
        /// CreatedDateTime, not the formatted CreatedDate text. Row indexes and column-info merging
        /// work as in the detections sheet.
        /// </summary>
        private GenerateExcelReportGeneralSheetModel GenerateRiskySignInsReportSheet(List<EmsComplianceReportData> emsComplianceReportData)
        {
            var riskySignInsReportExcelDataList = PrepareRiskySignInsReportExcelData(emsComplianceReportData)
                .OrderBy(c => c.CustomerUsername)
                .ThenBy(c => c.OrganizationName)
                .ThenByDescending(c => c.CreatedDateTime)
                .ToList();

            var g = _exchangeServerController.Value.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
            var font = _exchangeServerController.Value.GetSimpleFont();

            // row index on the same sheet- increment for each new row
            uint rowIndex = 1;

            // The 30 header titles line up one-to-one with the 30 values passed for each data row.
            // The two arrays must be kept in step.
            var headerRow = _exchangeServerController.Value.SingleRow(g, font, out var columnInfo, rowIndex++,
                new[] {"Customer", "Customer Name", "Organization Name", "Created Date", "User Display Name", "User Principal Name", "User ID", "Sign-in Type", 
                    "Application", "Application ID", "Status", "IP Address", "Location", "Resource", "Resource ID", "Client App", "Device Info - ID", 
                    "Device Info - Operating System", "Device Info - Browser", "Device Info - Compliant", 
                    "Device Info - Managed", "Device Info - Join Type", "Risk State", "Risk Level (aggregate)", "Risk Level (real-time)", 
                    "Risk Detail", "Request ID", "Correlation ID", "Conditional Access", "MFA Result" });

            var dataRows = new List<Row>();
            foreach (var reportItem in riskySignInsReportExcelDataList)
            {
                var dataRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(g, font, out var currentColumnInfo, rowIndex++,
                    new[]{reportItem.CustomerUsername, reportItem.CustomerName, reportItem.OrganizationName, 
                        reportItem.CreatedDate, reportItem.UserDisplayName, reportItem.UserPrincipalName,
                        reportItem.UserId, reportItem.SignInType, reportItem.Application, reportItem.ApplicationId,
                        reportItem.Status, reportItem.IPAddress, reportItem.Location, reportItem.Resource, reportItem.ResourceId,
                        reportItem.ClientApp, reportItem.DeviceInfoDeviceId, reportItem.DeviceInfoOperatingSystem,
                        reportItem.DeviceInfoBrowser, reportItem.DeviceInfoCompliant, reportItem.DeviceInfoManaged,
                        reportItem.DeviceInfoJoinType, reportItem.RiskState, reportItem.RiskLevelAggregate,
                        reportItem.RiskLevelRealTime, reportItem.RiskDetail, reportItem.RequestId, reportItem.CorrelationId,
                        reportItem.ConditionalAccess, reportItem.MfaResult
                        });
                // Folds this row's column info into the header's accumulator, so the returned
                // ColumnInfo covers every row.
                _exchangeServerController.Value.MergeColumnInfo(columnInfo, currentColumnInfo);
                dataRows.Add(dataRow);
            }

            return new GenerateExcelReportGeneralSheetModel()
            {
                SheetName = "Risky Sign-Ins",
                HeaderRow = headerRow,
                DataRows = dataRows.ToArray(),
                ColumnInfo = columnInfo
            };
        }
        /// <summary>
        /// Builds one row per risky sign-in for each organization that has any; skipping and error
        /// handling match the other Prepare methods. When DeviceDetail is missing, its text cells
        /// are empty. Its Compliant and Managed cells read "No", so "No" covers both false and
        /// unknown. MfaResult is taken from Status.AdditionalDetails and is empty when Status is
        /// null.
        /// </summary>
        private List<EMSRiskySignInsReportExcelData> PrepareRiskySignInsReportExcelData(List<EmsComplianceReportData> emsComplianceReportData)
        {
            var result = new List<EMSRiskySignInsReportExcelData>();
            foreach (var ecrd in emsComplianceReportData)
            {
                try
                {
                    var riskySignInsList = ecrd.RiskyUsersReportData?.RiskySignIns;
                    if (riskySignInsList == null || riskySignInsList.Count == 0)
                    {
                        continue;
                    }
                    string customerUsername = ecrd.PackageOwner.UserName;
                    string customerName = (ecrd.PackageOwner.FirstName ?? string.Empty) + " " + (ecrd.PackageOwner.LastName ?? string.Empty);
                    string organizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(((ServiceProviderItem)ecrd.Organization).Id);

                    foreach (var item in riskySignInsList)
                    {
                        var reportItem = new EMSRiskySignInsReportExcelData
                        {
                            CustomerUsername = customerUsername,
                            CustomerName = customerName,
                            OrganizationName = organizationName,
                            CreatedDate = item.CreatedDateTime.ToString("G"),
                            UserDisplayName = item.UserDisplayName ?? string.Empty,
                            UserPrincipalName = item.UserPrincipalName ?? string.Empty,
                            UserId = item.UserId ?? string.Empty,
                            SignInType = item.FormatRiskySignInType(),
                            Application = item.AppDisplayName ?? string.Empty,
                            ApplicationId = item.AppId ?? string.Empty,
                            Status = item.FormatRiskySignInStatus(),
                            IPAddress = item.IpAddress ?? string.Empty,
                            Location = item.FormatRiskySignInLocation(),
                            Resource = item.ResourceDisplayName ?? string.Empty,
                            ResourceId = item.ResourceId ?? string.Empty,
                            ClientApp = item.ClientAppUsed ?? string.Empty,
                            DeviceInfoDeviceId = item.DeviceDetail?.DeviceId ?? string.Empty,
                            DeviceInfoOperatingSystem = item.DeviceDetail?.OperatingSystem ?? string.Empty,
                            DeviceInfoBrowser = item.DeviceDetail?.Browser ?? string.Empty,
                            DeviceInfoCompliant = (item.DeviceDetail?.IsCompliant ?? false) ? "Yes" : "No",
                            DeviceInfoManaged = (item.DeviceDetail?.IsManaged ?? false) ? "Yes" : "No",
                            DeviceInfoJoinType = item.DeviceDetail?.TrustType ?? string.Empty,
                            RiskState = item.RiskState.FormatRiskyUserRiskStateEnum(),
                            RiskLevelAggregate = item.RiskLevelAggregated.FormatRiskyUserRiskLevelEnum(),
                            RiskLevelRealTime = item.RiskLevelDuringSignIn.FormatRiskyUserRiskLevelEnum(),
                            RiskDetail = item.RiskDetail.FormatRiskyUserRiskDetailEnum(),
                            RequestId = item.RequestId ?? string.Empty,
                            CorrelationId = item.CorrelationId ?? string.Empty,
                            ConditionalAccess = item.ConditionalAccessStatus.FormatRiskySignInConditionalAccessStatusEnum(),
                            MfaResult = item.Status?.AdditionalDetails ?? string.Empty,
                            CreatedDateTime = item.CreatedDateTime
                        };
                        result.Add(reportItem);
                    }

                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on {nameof(PrepareRiskySignInsReportExcelData)} for org id:{((ServiceProviderItem)ecrd.Organization).Id}");
                }
            }

            return result;
        }
        /// <summary>
        /// Fetches the three risk lists for one organization. The fetch only runs when the package
        /// has a non-zero MicrosoftOnlineServices service id and the organization's O365 settings
        /// are set up. Otherwise a new result with no lists assigned here is returned. Any
        /// exception is written as a warning, not an error, and the partly filled result is still
        /// returned. The finally block makes sure the End line is always written.
        /// </summary>
        private EMSRiskyUsersReportData GetRiskyUsersReportData(int packageId, int orgId, int getRiskyDataStartWithinLastXDays)
        {
            _taskManager.Write($"Start {nameof(GetRiskyUsersReportData)} for org id:{orgId}");
            var result = new EMSRiskyUsersReportData();
            
            try
            {
                if (_packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices") != 0
                    && _organizationController.Value.IsO365SettingsSetUp(orgId))
                {
                    // One database context serves all three filters. Each ToList runs its Where
                    // lambda before the context is disposed. Each item costs one Any query against
                    // the ticket table.
                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        // The risky user's Id is formatted with "D" so it can be compared with the
                        // string AzureObjectId on ticket records. Detections and sign-ins already
                        // give UserId as a string.
                        result.RiskyUsers = GetRiskyUsers(orgId).Where(r => IsUserRisky(r.Id.ToString("D"), db)).ToList();
                        // getRiskyDataStartWithinLastXDays limits detections and sign-ins to that
                        // window. Risky users are fetched without it.
                        result.RiskDetections = GetRiskDetections(orgId,getRiskyDataStartWithinLastXDays).Where(r => IsUserRisky(r.UserId, db)).ToList();
                        result.RiskySignIns = GetRiskySignIns(orgId,getRiskyDataStartWithinLastXDays).Where(r => IsUserRisky(r.UserId, db)).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetRiskyUsersReportData)} for org id:{orgId}. Details: {ex}");
            }
            finally
            {
                _taskManager.Write($"End {nameof(GetRiskyUsersReportData)} for org id:{orgId}");
            }

            return result;
        }
        /// <summary>
        /// Returns true when at least one ticket row has this object id and UserIsRisky equal to
        /// true. A user with no ticket, or with only tickets not marked risky, is filtered out of
        /// all three lists.
        /// </summary>
        private bool IsUserRisky(string userId, EnterpriseServerContext db)
        {
            return db.ConnectWiseRiskDetectionTickets.Any(t => t.AzureObjectId == userId && t.UserIsRisky == true);
        }
        /// <summary>
        /// Wraps the controller call so that a failure leaves an empty list and a warning. The
        /// other two fetches in GetRiskyUsersReportData still run.
        /// </summary>
        private List<RiskyUserModel> GetRiskyUsers(int orgId)
        {
            var riskyUsers = new List<RiskyUserModel>();
            try
            {
                riskyUsers = _microsoftOnlineServiceController.Value.GetRiskyUsers(orgId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetRiskyUsers)} for org id:{orgId}. Details: {ex}");
            }
            return riskyUsers;
        }
        /// <summary>
        /// Same pattern as GetRiskyUsers for detections. The day window is passed straight through
        /// to the controller.
        /// </summary>
        private List<RiskDetection> GetRiskDetections(int orgId, int? startWithinLastXDays)
        {
            var riskDetentions = new List<RiskDetection>();
            try
            {
                riskDetentions = _microsoftOnlineServiceController.Value.GetRiskDetections(orgId, startWithinLastXDays, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetRiskDetections)} for org id:{orgId}. Details: {ex}");
            }
            return riskDetentions;
        }
        /// <summary>
        /// Same pattern again for sign-ins. The day window is passed through, and the extra
        /// argument is left null.
        /// </summary>
        private List<RiskySignIn> GetRiskySignIns(int orgId, int? startWithinLastXDays)
        {
            var riskSignIns = new List<RiskySignIn>();
            try
            {
                riskSignIns = _microsoftOnlineServiceController.Value.GetRiskySignIns(orgId, startWithinLastXDays, null, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: {nameof(GetRiskySignIns)} for org id:{orgId}. Details: {ex}");
            }
            return riskSignIns;
        }
        /// <summary>
        /// Maps timing types to display labels. A value with no case falls back to ToString, which
        /// gives the member name, or the number for an undefined value.
        /// </summary>
        private string FormatRiskDetectionTimingTypeEnum(RiskDetectionTimingTypeEnum value)
        {
            return value switch
            {
                RiskDetectionTimingTypeEnum.NotDefined => "Not defined",
                RiskDetectionTimingTypeEnum.RealTime => "Real-time",
                RiskDetectionTimingTypeEnum.NearRealTime => "Near Real-time",
                RiskDetectionTimingTypeEnum.Offline => "Offline",
                RiskDetectionTimingTypeEnum.None => "None",
                _ => value.ToString()
            };
        }
        /// <summary>
        /// Maps detection activities to labels, with the same ToString fallback for values without
        /// a case.
        /// </summary>
        private string FormatRiskDetectionActivityEnum(RiskDetectionActivityEnum value)
        {
            return value switch
            {
                RiskDetectionActivityEnum.Signin => "Sign-in",
                RiskDetectionActivityEnum.User => "User",
                RiskDetectionActivityEnum.None => "None",
                _ => value.ToString()
            };
        }
        /// <summary>
        /// Maps token issuer types to labels, with the same ToString fallback for values without a
        /// case.
        /// </summary>
        private string FormatRiskDetectionTokenIssuerTypeEnum(RiskDetectionTokenIssuerTypeEnum value)
        {
            return value switch
            {
                RiskDetectionTokenIssuerTypeEnum.AzureAD => "Azure AD",
                RiskDetectionTokenIssuerTypeEnum.ADFederationServices => "AD federation services",
                RiskDetectionTokenIssuerTypeEnum.None => "None",
                _ => value.ToString()
            };
        }
    }
}
