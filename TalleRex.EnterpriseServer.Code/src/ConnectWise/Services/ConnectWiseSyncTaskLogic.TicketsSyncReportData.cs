/*
 * Flattens ConnectWise ticket sync report data into spreadsheet rows. For each report entry, the
 * ticket items of thirteen report categories are pooled, and every item becomes one row that
 * repeats the entry's customer, space and organization details. Errors raised while building rows
 * are written to the task manager, and the rows built so far are returned. A small helper passes
 * ConnectWise API exceptions to the API client's message parser.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Produces one row per ticket item, so an entry with no items in any category adds no
        /// rows.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportExcelData> PrepareReportExcelDataForTicketsSyncReport(IEnumerable<ConnectWiseSyncTaskReportData> reportData)
        {
            // Null or empty input returns an empty sequence at once, and nothing is logged.
            if (reportData is null || !reportData.Any())
            {
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportExcelData>();
            }

            var result = new List<ConnectWiseSyncTicketsInfoReportExcelData>();
            // One try covers the whole loop. Any exception, such as one from reading UserName on a
            // null Customer, stops all later entries, but rows added before it are still returned.
            try
            {
                foreach (var singleReportData in reportData)
                {
                    var reportDataList = new List<ConnectWiseSyncTicketsInfoReportDataItem>();
                    // Either the category or its Items may be null, and the ?? supplies an empty
                    // list so AddRange never gets null. The order of these calls sets the row
                    // order within an entry: incidents come first and global admins without MFA
                    // come last.
                    reportDataList.AddRange(singleReportData.IncidentsReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.SecurityRecommendationsReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.RiskyUsersReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.RiskySignInsReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.RiskDetectionsReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.ExpiringAppleCertificatesReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.ExpiringAppleVppTokensReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.SecurityComplianceBaselinePolicyReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.EmailSecurityAlertsReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.DomainsDkimSignatureReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.DomainsRecordsDoesNotExistReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.DomainsWithNonCompliantDmarcRecordReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());
                    reportDataList.AddRange(singleReportData.GlobalAdminsWithoutMfaReportData?.Items ?? new List<ConnectWiseSyncTicketsInfoReportDataItem>());

                    if (reportDataList.Any())
                    {
                        foreach (var item in reportDataList)
                        {
                            // The customer values depend only on the entry but are rebuilt for
                            // every item. A null first or last name becomes empty, so a FirstName
                            // of "Ann" with no LastName gives "Ann " with a trailing space.
                            var customerUsername = singleReportData.Customer.UserName;
                            var customerName = $"{singleReportData.Customer.FirstName ?? string.Empty} {singleReportData.Customer.LastName ?? string.Empty}";
                            // The organization display name is requested from the controller once
                            // per item, so an entry with five items makes five calls. BudgetHours
                            // uses the invariant culture, so 2.5 becomes "2.5" whatever the server
                            // culture, and a missing value becomes an empty string.
                            result.Add(new ConnectWiseSyncTicketsInfoReportExcelData
                            {
                                CustomerUsername = customerUsername,
                                CustomerName = customerName,
                                SpaceName = singleReportData.Package is not null ? singleReportData.Package.PackageName : string.Empty,
                                OrganizationName = singleReportData.Organization is not null ? _organizationController.Value.GetOrganizationDisplayNameForReports(singleReportData.Organization.Id) : string.Empty,
                                ItemType = item.Type.GetDescription(),
                                Action = item.Action.GetDescription(),
                                TicketId = item.TicketId.ToString(CultureInfo.InvariantCulture),
                                Summary = item.Summary,
                                InitialDescription = item.InitialDescription,
                                CompanyIdentifier = item.CompanyIdentifier,
                                BoardName = item.BoardName,
                                TypeName = item.TypeName,
                                SubTypeName = item.SubTypeName,
                                PriorityName = item.PriorityName,
                                BudgetHours = (item.BudgetHours.HasValue ? item.BudgetHours.GetValueOrDefault().ToString(CultureInfo.InvariantCulture) : null) ?? string.Empty,
                                ContactEmailAddress = item.ContactEmailAddress
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller cannot tell a partial
                // result from a complete one.
                _taskManager.WriteError(ex, "Error on PrepareReportExcelDataForTicketsSyncReport.");
            }

            return result;
        }

        /// <summary>
        /// Static wrapper that leaves extracting the message to
        /// ConnectWiseApiClient.ParseApiExceptionMessage.
        /// </summary>
        private static string ParseConnectWiseApiException(ConnectWiseProxy.GeneratedProxy.ApiException exception)
        {
            return ConnectWiseApiClient.ParseApiExceptionMessage(exception);
        }
    }
}
