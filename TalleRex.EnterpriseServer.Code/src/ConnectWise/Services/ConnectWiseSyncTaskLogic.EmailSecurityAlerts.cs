/*
 * Turns one organization's email security alerts into ConnectWise tickets and returns a report of
 * what was created or closed. Alerts are fetched from two vendor sources and merged. Alerts that
 * already have a stored ticket link are dropped. Each remaining alert gets a ticket built from its
 * fields, and outside test mode the ticket is created, linked to the alert id and imported to
 * search. The auto-close pass then runs over the links that were read before any new ticket was
 * added.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Email Security Alert

        private ConnectWiseSyncTicketsInfoReportData RunEmailSecurityAlertsSyncForOrganization(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            // Logs the auto-close policy up front, so the log shows the settings even when a later
            // step throws before auto-close runs.
            _taskManager.Write($"Start email security alerts sync for organization id:{orgId}.");

            _taskManager.Write($"Auto-Close Enabled: {connectWisePolicySettings.TicketEmailSecurityAlertAutoCloseEnabled}.");
            _taskManager.Write($"Auto-Close Status: {connectWisePolicySettings.TicketEmailSecurityAlertAutoCloseStatusName}.");
            
            // The report is created outside the try so that whatever was added before an exception
            // is still returned.
            var syncInfoReport = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                var emailSecurityAlerts = GetEmailSecurityAlerts(orgId, connectWisePolicySettings);
                _taskManager.Write($"Email Security Alerts count:{emailSecurityAlerts?.Count()}.");

                // Only the counts of these status-filtered lists are written to the log; ticket
                // creation below works from the full alert list.
                var unresolvedEmailSecurityAlerts = emailSecurityAlerts.Where(x => x.Status.EnumValue == SecurityAlertStatus.NewAlert || x.Status.EnumValue == SecurityAlertStatus.InProgress).ToList();
                _taskManager.Write($"Unresolved Email Security Alerts Count: {unresolvedEmailSecurityAlerts.Count}.");

                var resolvedEmailSecurityAlerts = emailSecurityAlerts.Where(x => x.Status.EnumValue == SecurityAlertStatus.Resolved || x.Status.EnumValue == SecurityAlertStatus.Dismissed).ToList();
                _taskManager.Write($"Resolved Email Security Alerts Count: {resolvedEmailSecurityAlerts.Count}.");

                // Read before any ticket is created, so the auto-close step only sees links that
                // existed at the start of this run and not the ones added below.
                var existingConnectWiseEmailSecurityAlerts = _connectWiseController.Value.GetConnectWiseEmailSecurityAlerts(orgId, false);

                var emailSecurityAlertsToAdd = new List<SecurityAlert>();
                // An alert found by both sources is taken once; every alert, resolved ones
                // included, is checked against the stored links one at a time.
                foreach (var emailSecurityAlert in emailSecurityAlerts.DistinctBy(x => x.Id))
                {
                    // The check goes to stored link records, not to the list read above, so an
                    // alert whose link was just written is still seen as existing.
                    if (!_connectWiseController.Value.ConnectWiseEmailSecurityAlertExists(orgId, emailSecurityAlert.Id))
                    {
                        emailSecurityAlertsToAdd.Add(emailSecurityAlert);
                    }
                }
                _taskManager.Write($"Email Security Alerts to Sync Count: {emailSecurityAlertsToAdd.Count}.");

                // Ticket creation runs before auto-close; if it throws, auto-close is skipped, but
                // the per-alert catch inside keeps single failures from getting here.
                syncInfoReport.Items.AddRange(RunEmailSecurityAlertsSyncAddingToConnectWise(
                    orgId,
                    customerConnectWiseCompanyId,
                    connectWiseApiClient,
                    connectWisePolicySettings,
                    emailSecurityAlertsToAdd,
                    organizationAzureSecuritySettings,
                    inputData));

                syncInfoReport.Items.AddRange(RunAutoCloseEmailSecurityAlerts(
                    connectWisePolicySettings,
                    connectWiseApiClient,
                    existingConnectWiseEmailSecurityAlerts,
                    inputData.TestMode));
            }
            catch (Exception ex)
            {
                // ToString includes inner exceptions and the stack trace, so a "Forbidden"
                // anywhere in that text is logged as a warning rather than an error.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Email security alerts sync not authorized (tenant may lack required license). Organization id:{orgId}.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on email security alerts sync for organization id:{orgId}.");
                }
            }
            finally
            {
                _taskManager.Write($"End email security alerts sync for organization id:{orgId}.");
            }

            // Returned on success and failure alike; after an early failure, such as in fetching,
            // it is simply empty.
            return syncInfoReport;
        }

        private IEnumerable<SecurityAlert> GetEmailSecurityAlerts(int orgId, ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            var emailSecurityAlerts = new List<SecurityAlert>();
            // The Office 365 source is read first, then the cloud app source; an alert reported by
            // both appears twice here and is deduplicated by id in the caller.
            emailSecurityAlerts.AddRange(GetEmailSecurityAlerts(orgId, connectWisePolicySettings, EmailSecurityAlertSourceOffice365));
            emailSecurityAlerts.AddRange(GetEmailSecurityAlerts(orgId, connectWisePolicySettings, EmailSecurityAlertSourceCloudApp));
            return emailSecurityAlerts;
        }

        private IEnumerable<SecurityAlert> GetEmailSecurityAlerts(int orgId, ConnectWisePolicySettingsModel connectWisePolicySettings, string source)
        {
            // The lookback window defaults to 30 days; only a positive setting overrides it, so a
            // setting of 0 or less keeps 30 and 7 gives 7.
            var took = 30;
            if (connectWisePolicySettings.TicketEmailSecurityAlertGetDataWithinLastXDays > 0)
                took = (int)connectWisePolicySettings.TicketEmailSecurityAlertGetDataWithinLastXDays;

            // No status filter is passed, and the vendor source string selects which provider's
            // alerts are requested.
            var emailSecurityAlerts = _microsoftOnlineServicesController.Value.GetSecurityAlerts(orgId, took, vendorProvider: source, status: null);
            _taskManager.Write($"Email Security Alerts count:{emailSecurityAlerts?.Count()}. Source: '{source}'. Start within last " + took + " days.");

            // A null result becomes an empty sequence so the caller's AddRange and filtering don't
            // fail on it.
            return emailSecurityAlerts ?? Enumerable.Empty<SecurityAlert>();
        }

        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunEmailSecurityAlertsSyncAddingToConnectWise(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            IEnumerable<SecurityAlert> emailSecurityAlertsToAdd,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            // Returns early without the start message when there is nothing to add.
            if (emailSecurityAlertsToAdd == null || !emailSecurityAlertsToAdd.Any())
            {
                _taskManager.Write("All email security alerts are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var syncInfoReport = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{emailSecurityAlertsToAdd.Count()}' email security alerts to ConnectWise.");
            foreach (var emailSecurityAlert in emailSecurityAlertsToAdd)
            {
                try
                {
                    // Board, type, subtype and budget come straight from policy; priority is
                    // derived from the alert severity, and the contact address from the
                    // organization's Azure security settings.
                    var createConnectWiseApiTicketRequestModel = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = BuildEmailSecurityAlertSummary(emailSecurityAlert),
                        InitialDescription = BuildEmailSecurityAlertInitialDescription(emailSecurityAlert),
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketEmailSecurityAlertBoardName,
                        TypeName = connectWisePolicySettings.TicketEmailSecurityAlertTypeName,
                        SubTypeName = connectWisePolicySettings.TicketEmailSecurityAlertSubTypeName,
                        PriorityName = GetTicketEmailSecurityAlertPriorityName(connectWisePolicySettings, emailSecurityAlert),
                        BudgetHours = connectWisePolicySettings.TicketEmailSecurityAlertBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                    };

                    // Mirrors the request field by field so that a test-mode report shows exactly
                    // what would have been sent.
                    var syncInfoReportItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.EmailSecurityAlert,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                        Summary = createConnectWiseApiTicketRequestModel.Summary,
                        InitialDescription = createConnectWiseApiTicketRequestModel.InitialDescription,
                        CompanyIdentifier = createConnectWiseApiTicketRequestModel.CompanyIdentifier,
                        BoardName = createConnectWiseApiTicketRequestModel.BoardName,
                        TypeName = createConnectWiseApiTicketRequestModel.TypeName,
                        SubTypeName = createConnectWiseApiTicketRequestModel.SubTypeName,
                        PriorityName = createConnectWiseApiTicketRequestModel.PriorityName,
                        BudgetHours = createConnectWiseApiTicketRequestModel.BudgetHours,
                        ContactEmailAddress = createConnectWiseApiTicketRequestModel.ContactEmailAddress
                    };

                    // In test mode no ticket, link or search import is made; the report item is
                    // still added, with TicketId left unset.
                    if (!inputData.TestMode)
                    {
                        // The ticket is created first because its id is needed for the link record
                        // stored next.
                        var ticketId = connectWiseApiClient.CreateTicket(createConnectWiseApiTicketRequestModel);
                        syncInfoReportItem.TicketId = ticketId;

                        // ItemId holds the organization id; this record is what the existence
                        // check in the caller looks up on later runs.
                        var connectWiseEmailSecurityAlert = new ConnectWiseEmailSecurityAlert
                        {
                            ItemId = orgId,
                            TicketId = ticketId,
                            EmailSecurityAlertId = emailSecurityAlert.Id,
                            CreatedDate = DateTime.Now
                        };
                        _connectWiseController.Value.AddConnectWiseEmailSecurityAlert(connectWiseEmailSecurityAlert);

                        // If this import or the link store above throws, the ticket already exists
                        // in ConnectWise, yet the catch skips adding this alert's report item.
                        ImportTicketToAzureSearch(ticketId, inputData);
                    }

                    syncInfoReport.Add(syncInfoReportItem);
                }
                catch (Exception ex)
                {
                    // A failure is logged per alert and the loop moves on to the next one.
                    _taskManager.WriteError(ex, $"Error on adding email security alert with id:'{emailSecurityAlert.Id}'.");
                }
            }

            return syncInfoReport;
        }

        private static string BuildEmailSecurityAlertSummary(SecurityAlert emailSecurityAlert)
        {
            if (emailSecurityAlert == null)
                return string.Empty;

            // Only the first user is used: a title "X" with users A and B gives "X - A", and with
            // no user states the summary ends in " - ".
            var firstUserState = emailSecurityAlert.UserStates != null && emailSecurityAlert.UserStates.Any() ? emailSecurityAlert.UserStates[0].UserPrincipalName : string.Empty;
            return $"{emailSecurityAlert.Title} - {firstUserState}";
        }

        private static string BuildEmailSecurityAlertInitialDescription(SecurityAlert emailSecurityAlert)
        {
            var description = new global::System.Text.StringBuilder();
            // Each optional collection is joined with ", " and becomes an empty string when null
            // or empty, so every label line is always written.
            var comments = emailSecurityAlert.Comments != null && emailSecurityAlert.Comments.Any() ? string.Join(", ", emailSecurityAlert.Comments) : string.Empty;
            var sourceMaterials = emailSecurityAlert.SourceMaterials != null && emailSecurityAlert.SourceMaterials.Any() ? string.Join(", ", emailSecurityAlert.SourceMaterials) : string.Empty;
            var user = emailSecurityAlert.UserStates != null && emailSecurityAlert.UserStates.Any() ? string.Join(", ", emailSecurityAlert.UserStates.Select(x => x.UserPrincipalName)) : string.Empty;

            description.AppendLine($"Id: {emailSecurityAlert.Id}");
            // The "G" format uses the server's current culture, so the date layout in the ticket
            // depends on where the task runs.
            description.AppendLine($"Created Date: {emailSecurityAlert.CreatedDateTime.ToString("G", CultureInfo.CurrentCulture)}");
            description.AppendLine($"Title: {emailSecurityAlert.Title}");
            description.AppendLine($"Description: {emailSecurityAlert.Description}");
            description.AppendLine($"Category: {emailSecurityAlert.Category}");
            description.AppendLine($"Severity: {FormatEmailSecurityAlertSeverity(emailSecurityAlert.Severity)}");
            description.AppendLine($"Status: {FormatEmailSecurityAlertStatus(emailSecurityAlert.Status)}");
            description.AppendLine($"User: {user}");
            description.AppendLine($"Alert source: {emailSecurityAlert.VendorInformation?.Provider}");
            description.AppendLine($"Incident Id: {emailSecurityAlert.IncidentId}");
            description.AppendLine($"Incident link: {emailSecurityAlert.IncidentWebUrl}");
            description.AppendLine($"Comments: {comments}");
            // The last modified date is optional and is left blank when missing.
            description.AppendLine($"Last Modified Date: {(emailSecurityAlert.LastModifiedDateTime.HasValue ? emailSecurityAlert.LastModifiedDateTime.Value.ToString("G", CultureInfo.CurrentCulture) : string.Empty)}");
            description.AppendLine($"Source Materials: {sourceMaterials}");

            return description.ToString();
        }

        private string GetTicketEmailSecurityAlertPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings, SecurityAlert emailSecurityAlert)
        {
            // The priority names come from the incident priority settings, not from separate email
            // alert settings, and a null alert falls back to medium.
            if (emailSecurityAlert == null)
                return connectWisePolicySettings.TicketIncidentPriorityMedium;

            // A severity that is missing or did not parse into the enum falls back to medium, and
            // a warning with the raw value is logged.
            if (emailSecurityAlert.Severity == null ||
                !emailSecurityAlert.Severity.EnumValue.HasValue)
            {
                _taskManager.WriteWarning($"Email Security Alert Severity is empty or not expected enum value. Medium Priority will be used by default. EmailSecurityAlert: '{emailSecurityAlert.Id}'. Severity:'{(emailSecurityAlert.Severity == null ? string.Empty : emailSecurityAlert.Severity.Value)}'.");
                return connectWisePolicySettings.TicketIncidentPriorityMedium;
            }

            // Informational, Low and Medium map to their own priorities; High and any other parsed
            // value map to the high priority.
            switch (emailSecurityAlert.Severity.EnumValue)
            {
                case SecurityAlertSeverity.Informational:
                    return connectWisePolicySettings.TicketIncidentPriorityInformational;
                case SecurityAlertSeverity.Low:
                    return connectWisePolicySettings.TicketIncidentPriorityLow;
                case SecurityAlertSeverity.Medium:
                    return connectWisePolicySettings.TicketIncidentPriorityMedium;
                case SecurityAlertSeverity.High:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
                default:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
            }
        }

        /// <summary>
        /// Parsed values use the enum's description, unparsed ones keep the raw string, and null
        /// gives an empty string, so the ticket text is never null.
        /// </summary>
        private static string FormatEmailSecurityAlertSeverity(EnumParsedValueModel<SecurityAlertSeverity> severity)
        {
            if (severity == null)
                return string.Empty;

            if (severity.EnumValue.HasValue)
                return severity.EnumValue.GetDescription();

            return severity.Value;
        }

        private static string FormatEmailSecurityAlertStatus(EnumParsedValueModel<SecurityAlertStatus> status)
        {
            if (status == null)
                return string.Empty;

            if (status.EnumValue.HasValue)
                return status.EnumValue.GetDescription();

            return status.Value;
        }

        #endregion
    }
}
