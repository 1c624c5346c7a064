/*
 * Handles ConnectWise tickets for oversized mailboxes and sends the mailbox space report to
 * customers. For each report row, the code decides whether to keep, annotate, recreate or
 * auto-close the mailbox's ticket, or to create a new one. The caller passes in two lists, the
 * in-memory list of ConnectWiseOversizedMailboxEntity rows and the list of known ticket ids, and
 * these methods change both in place. The same methods also fill the ticket columns of the Excel
 * row objects, so the report built afterwards shows each ticket's id, dates and status.
 * RunCwIntegrationForCustomers runs a per-customer action, and SyncRiskDetections gates the risk
 * detection sync by policy and licence.
 */
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Builds the Excel file from the formatted rows and awaits the blob upload. It then
        /// attaches the same bytes to a mail built from the customer letter template and sends it
        /// to emailToNotify. Any exception is logged under the customer's user name and is not
        /// rethrown, so the caller can move on to the next customer.
        /// </summary>
        private async Task SendReportForCustomerAsync(string emailToNotify, string orgName, int orgId, UserInfo user,
            List<MailboxesSpaceReportItemExcelModel> reportDataFormatted)
        {
            try
            {
                _taskManager.Write($"Generate Report File to send for customer '{user.UserName}' orgName={orgName}");

                var reportFile = _exchangeServerController.Value.GenerateMailboxesSpaceReportFile(reportDataFormatted);
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService,
                    user.UserId,
                    reportFile,
                    "connectwise-sync",
                    orgId,
                    orgName,
                    "connectwise-sync-overused-mailboxes");
                // The file name depends only on the organization name: orgName "Org1" gives
                // "MailboxesSpaceReport-Org1.xlsx".
                var fileName = $"MailboxesSpaceReport-{orgName}.xlsx";

                var attachments = new List<global::System.Net.Mail.Attachment>();
                _mailHelper.Value.AddExcelAttachment(attachments, fileName, reportFile);

                // The template values are built from the organization name alone and are then
                // resolved through the user and organization controllers.
                var templateHashtable = MailboxesSpaceReportCustomerLetterExtension.GetModel(orgName)
                    .GetTemplateHashtable(_userController.Value, _organizationController.Value);

                _mailHelper.Value.SendMessageWithAttachedReport(user, "MailboxesSpaceReportCustomerLetter",
                    emailToNotify, attachments, templateHashtable);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Send oversized mailboxes report for customer '{user.UserName}' is failed.");
            }
        }

        /// <summary>
        /// Parses DateResolved with DateTime.TryParse under the current culture. A null, empty or
        /// unparsable value returns null and logs a warning, so open tickets with no resolved date
        /// also log here. The warning reads Status.Name, so Status must be set on this path.
        /// </summary>
        private DateTime? GetCwTicketResolvedDate(Ticket ticket)
        {
            if (DateTime.TryParse(ticket.DateResolved, out var date)) return date;

            _taskManager.WriteWarning(
                $"Can't parse DateResolved. dateResolved='{ticket.DateResolved}', ticketId={ticket.Id}, ticketStatus='{ticket.Status.Name}'");
            return null;
        }

        /// <summary>
        /// Uses .Value on the board and status ids, which throws when either one is null.
        /// RecreateOrAutoCloseExistingTicket checks both ids before it calls this overload.
        /// </summary>
        private bool CheckIfClosed(ConnectWisePolicySettingsModel connectWiseSettings,
            ConnectWiseApiClient connectWiseApiClient, Ticket existingTicket)
        {
            return CheckIfClosed(connectWiseSettings, connectWiseApiClient, existingTicket.Board.Id.Value,
                existingTicket.Status.Id.Value);
        }

        /// <summary>
        /// Makes one API call to get the board's statuses and looks up the ticket's status by id. A
        /// status id that is not on the board gives false. Otherwise the status counts as closed
        /// when the board flags it as ClosedStatus, or when its name matches an entry of the
        /// policy's comma-separated list, trimmed and case-insensitive. For example, a setting of
        /// "Completed, Cancelled" makes a status named "cancelled" count as closed.
        /// </summary>
        private bool CheckIfClosed(ConnectWisePolicySettingsModel connectWiseSettings,
            ConnectWiseApiClient connectWiseApiClient, int boardId, int statusId)
        {
            var boardStatuses = connectWiseApiClient.GetBoardStatuses(boardId);

            var boardTicketStatus = boardStatuses.Find(x => x.Id == statusId);

            // A blank or whitespace setting gives an empty list, so then only the board's
            // ClosedStatus flag decides.
            var closedTicketStatuses = (!string.IsNullOrWhiteSpace(connectWiseSettings.ConnectWiseClosedTicketStatuses))
                ? connectWiseSettings.ConnectWiseClosedTicketStatuses.Split(',').Select(x => x.Trim())
                : Array.Empty<string>();

            return boardTicketStatus != null &&
                   (boardTicketStatus.ClosedStatus ||
                    closedTicketStatuses.Any(x =>
                        x.Equals(boardTicketStatus.Name, StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// Handles a report row whose mailbox already has a ConnectWise ticket. If that ticket is
        /// open, the method copies the ticket details into the row and auto-closes the ticket when
        /// usage has dropped below autoCloseThreshold. If the ticket is closed, the newest stored
        /// row for the same mailbox decides what happens: no stored row, recreate, or annotate.
        /// </summary>
        private void RecreateOrAutoCloseExistingTicket(
            ConnectWisePolicySettingsModel connectWiseSettings,
            ConnectWiseApiClient connectWiseApiClient,
            string connectWiseCompanyId,
            Ticket existingTicket,
            MailboxesSpaceReportItemExcelModel item,
            List<ConnectWiseOversizedMailboxEntity> dbCwOversizedMailboxTickets,
            List<int> existingCwTicketIds,
            bool enableCreatingConnectwiseTickets,
            decimal usageThreshold,
            decimal autoCloseThreshold,
            bool skipAfterHours)
        {
            // Returns early here, because both CheckIfClosed and the later steps read these ids
            // through .Value.
            if (existingTicket.Board?.Id == null || existingTicket.Status?.Id == null)
            {
                _taskManager.WriteWarning(
                    $"Cannot retrieve board or status for " +
                    $"ticketId:'{existingTicket.Id}'. ExchangeAccountId:'{item.ExchangeAccountId}'.");
                return;
            }

            if (CheckIfClosed(connectWiseSettings, connectWiseApiClient, existingTicket))
            {
                // A mailbox can have several stored rows after its ticket has been recreated. The
                // mailbox is matched on item id, Exchange account id and the O365 flag, and the
                // newest row by CreatedDate is used.
                var existingDbTicket = dbCwOversizedMailboxTickets
                    .Where(x => x.ItemId == item.OrgItemId &&
                                x.ExchangeAccountId == item.ExchangeAccountId &&
                                x.IsO365Account == item.IsO365Account)
                    .OrderByDescending(x => x.CreatedDate)
                    .FirstOrDefault();

                // ConnectWise shows the ticket as closed, but nothing is stored for this mailbox
                // yet. The method only records a closed row and does not annotate the ticket or
                // fill the report columns.
                if (existingDbTicket == null)
                {
                    AddOrUpdateDbOversizedMailboxClosedTicket(dbCwOversizedMailboxTickets, existingTicket, item);
                }
                else
                {
                    // The stored row is already marked closed, so the mailbox is treated as
                    // needing a new ticket. CreateTicket still checks its enable flag and the
                    // usage threshold itself and may create nothing.
                    if (existingDbTicket.IsTicketClosed)
                    {
                        _taskManager.Write($"Existing ticket #{existingTicket.Id} is closed. Try to create new one.");
                        // recreate ticket
                        CreateTicket(connectWiseSettings, connectWiseApiClient, connectWiseCompanyId, item,
                            enableCreatingConnectwiseTickets, usageThreshold,
                            dbCwOversizedMailboxTickets, existingCwTicketIds, skipAfterHours);
                        // The row is dropped from the report even when CreateTicket created no
                        // ticket or hit an error.
                        item.ExcludeFromReport = true;
                    }
                    else
                    {
                        // The ticket was closed in ConnectWise while the stored row was still
                        // open. The note goes to the stored row's TicketId, and the closed-row
                        // upsert below is keyed by existingTicket.Id.
                        connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                        {
                            TicketId = existingDbTicket.TicketId,
                            Text = GetOversizedMailboxTicketDescription(item),
                            MarkAsDiscussion = true
                        });

                        AddOrUpdateDbOversizedMailboxClosedTicket(dbCwOversizedMailboxTickets, existingTicket, item);

                        AddTicketInfoToExcelMailboxItem(existingTicket, item);
                    }
                }
            }
            else
            {
                AddTicketInfoToExcelMailboxItem(existingTicket, item);
                // The comparison is strict. With a threshold of 80, a usage of 79.5 is
                // auto-closed, while a usage of exactly 80 keeps the ticket open.
                if (item.UsageSizePercentage < autoCloseThreshold)
                {
                    _taskManager.Write(
                        $"Mailbox usage less than Auto-Close Threshold {item.UsageSizePercentage.ToString("F")} < {autoCloseThreshold.ToString("F")}. orgName={item.OrganizationName}, upn={item.PrimaryEmailAddress}");

                    AutoCloseTicket($"Mailbox meet the below {autoCloseThreshold} threshold", connectWiseSettings, connectWiseApiClient, existingTicket, item,
                         dbCwOversizedMailboxTickets);
                }
            }
        }

        /// <summary>
        /// Copies the ticket's id, created date, resolved date and status into the report row. The
        /// created date comes from the raw "dateEntered" value; if that value does not parse, the
        /// created column keeps whatever it held. A missing resolved date becomes an empty string.
        /// </summary>
        private void AddTicketInfoToExcelMailboxItem(Ticket ticket, MailboxesSpaceReportItemExcelModel item)
        {
            item.CwTicketFormatted = ticket.Id.ToString();
            if (DateTime.TryParse(ticket._info["dateEntered"], out var createdDate))
            {
                item.CwTicketCreatedAtFormatted = TicketDateFormatted(createdDate);
            }
            item.CwTicketResolvedAtFormatted = TicketDateFormatted(GetCwTicketResolvedDate(ticket));
            item.CwTicketStatusFormatted = ticket.Status.Name;
        }

        /// <summary>
        /// Used for a ticket whose mailbox no longer appears in the report. Passing a null item
        /// means the note carries only the reason, and the stored row loses its mailbox ids.
        /// </summary>
        private void AutoCloseTicketMissedMailbox(
            ConnectWisePolicySettingsModel connectWiseSettings,
            ConnectWiseApiClient connectWiseApiClient,
            Ticket existingTicket,
            List<ConnectWiseOversizedMailboxEntity> dbCwOversizedMailboxTickets)
        {
            AutoCloseTicket("Mailbox doesn't exist in report", connectWiseSettings, connectWiseApiClient, existingTicket, null,
                dbCwOversizedMailboxTickets);
        }

        /// <summary>
        /// The order of checks matters. The method returns when the policy disables auto-close,
        /// when the ticket is already closed, when no board is set, or when the configured status
        /// is missing. Only after all of that does it change the status, stamp DateResolved, add a
        /// note and update the stored rows and the report row. Calls made before the try block,
        /// such as GetBoardStatuses, pass their exceptions on to the caller.
        /// </summary>
        private void AutoCloseTicket(
            string autoCloseReason,
            ConnectWisePolicySettingsModel connectWiseSettings,
            ConnectWiseApiClient connectWiseApiClient,
            Ticket existingTicket,
            MailboxesSpaceReportItemExcelModel item,
            List<ConnectWiseOversizedMailboxEntity> dbCwOversizedMailboxTickets)
        {
            if (existingTicket == null)
            {
                return;
            }
            if (!connectWiseSettings.TicketMailboxesSpaceReportAutoCloseEnabled ||
                CheckIfClosed(connectWiseSettings, connectWiseApiClient, existingTicket))
            {
                _taskManager.Write(
                    $"Ticket #{existingTicket.Id} with status='{existingTicket.Status.Name}' consider as closed or Auto-Close setting is turn off in policy.");
                return;
            }

            _taskManager.Write($"Try to Auto-Close ticket #'{existingTicket.Id}'.");
            if (existingTicket.Board?.Id == null)
            {
                _taskManager.WriteError(
                    $"Auto-Close ticket #'{existingTicket.Id}' is failed. Board is not set for ticket.");
                return;
            }

            var boardStatuses = connectWiseApiClient.GetBoardStatuses(existingTicket.Board.Id.Value);
            // A null policy value gives a null name, which matches no status, so the method ends
            // at the warning below.
            var autoCloseStatusName = connectWiseSettings.TicketMailboxesSpaceReportAutoCloseStatusName?.Trim();
            // Both the board status names and the configured name are trimmed before the
            // case-insensitive match.
            var status = boardStatuses.Find(x =>
                x.Name.Trim().Equals(autoCloseStatusName, StringComparison.InvariantCultureIgnoreCase));
            if (status == null)
            {
                _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                          $"'{autoCloseStatusName}' at board '{existingTicket.Board.Name}'.");
                return;
            }

            try
            {
                var now = _clock.GetCurrentInstant();
                connectWiseApiClient.UpdateTicketStatus(existingTicket.Id, status.Id);
                // The local ticket is stamped with the current UTC time, formatted under the
                // current culture. GetCwTicketResolvedDate then parses it back under the same
                // culture, so the stored row and the report both show the close time.
                existingTicket.DateResolved = now.ToDateTimeUtc().ToString();
                connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = existingTicket.Id,
                    Text = GetAutoCloseNote(autoCloseReason, item),
                    MarkAsDiscussion = true
                });

                // This line is reached only if both API calls succeed; a failure in either one
                // leaves the stored rows unchanged.
                AddOrUpdateDbOversizedMailboxClosedTicket(dbCwOversizedMailboxTickets, existingTicket, item);

                // The item is null when the mailbox is missing from the report, so there is no row
                // to fill.
                if (item != null)
                {
                    AddTicketInfoToExcelMailboxItem(existingTicket, item);
                }

                _taskManager.Write($"Auto-Close ticket #'{existingTicket.Id}' - success.");
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
            }
        }

        /// <summary>
        /// Upserts by ticket id and always marks the row closed. An existing row keeps its
        /// CreatedDate. Passing a null item clears ItemId and ExchangeAccountId on
        /// an existing row; a new row without one keeps IsO365Account at the column default (true).
        /// </summary>
        private void AddOrUpdateDbOversizedMailboxClosedTicket(
            List<ConnectWiseOversizedMailboxEntity> dbCwOversizedMailboxTickets,
            Ticket existingTicket,
            MailboxesSpaceReportItemExcelModel item)
        {
            var dbTicket = dbCwOversizedMailboxTickets.FirstOrDefault(x => x.TicketId == existingTicket.Id);
            if (dbTicket == null)
            {
                dbCwOversizedMailboxTickets.Add(new ConnectWiseOversizedMailboxEntity
                {
                    TicketId = existingTicket.Id,
                    ItemId = item?.OrgItemId,
                    ExchangeAccountId = item?.ExchangeAccountId,
                    CreatedDate = DateTime.Parse(existingTicket._info["dateEntered"]),
                    ResolvedDate = GetCwTicketResolvedDate(existingTicket),
                    IsTicketClosed = true,
                    IsO365Account = item?.IsO365Account ?? true
                });
            }
            else
            {
                dbTicket.ItemId = item?.OrgItemId;
                dbTicket.ExchangeAccountId = item?.ExchangeAccountId;
                dbTicket.IsO365Account = item?.IsO365Account ?? dbTicket.IsO365Account;
                dbTicket.ResolvedDate = GetCwTicketResolvedDate(existingTicket);
                dbTicket.IsTicketClosed = true;
            }
        }

        /// <summary>
        /// Creates a ticket only when creation is enabled and usage is at or above the threshold:
        /// with a threshold of 90, a usage of 90 gets a ticket. The ticket's board, type, subtype,
        /// priority, budget and status all come from the policy. Any failure is logged. If a step
        /// after CreateTicket throws, the ticket id is not added to either list.
        /// </summary>
        private void CreateTicket(
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            string connectWiseCompanyId,
            MailboxesSpaceReportItemExcelModel item,
            bool enableCreatingConnectwiseTickets,
            decimal usageThreshold,
            List<ConnectWiseOversizedMailboxEntity> dbCwOversizedMailboxTickets,
            List<int> existingCwTicketIds,
            bool skipAfterHours)
        {
            if (enableCreatingConnectwiseTickets && item.UsageSizePercentage >= usageThreshold)
            {
                try
                {
                    var ticket = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = GetOversizedMailboxTicketSummary(item.PrimaryEmailAddress),
                        InitialDescription = GetOversizedMailboxTicketDescription(item),
                        CompanyIdentifier = connectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketMailboxesSpaceReportBoardName,
                        TypeName = connectWisePolicySettings.TicketMailboxesSpaceReportTypeName,
                        SubTypeName = connectWisePolicySettings.TicketMailboxesSpaceReportSubTypeName,
                        PriorityName = connectWisePolicySettings.TicketMailboxesSpaceReportPriority,
                        BudgetHours = connectWisePolicySettings.TicketMailboxesSpaceReportBudgetHours,
                        StatusName = connectWisePolicySettings.TicketMailboxesSpaceReportStatusName,
                        ContactEmailAddress = item.PrimaryEmailAddress
                    };

                    // The import is async, but this method is synchronous, so the call blocks on
                    // the result.
                    var ticketId = connectWiseApiClient.CreateTicket(ticket);
                    // import created ticket to azure index
                    _azureIndexTicketImporter.Value.ImportTicket(ticketId, skipAfterHours, _taskManager.TopTask)
                        .GetAwaiter().GetResult();
                    // The id is added to the caller's list so that later steps in the same run
                    // treat this ticket as existing.
                    existingCwTicketIds.Add(ticketId);
                    _taskManager.Write(
                        $"Ticket for UPN {item.PrimaryEmailAddress} was created. TicketId:'{ticketId}'.");
                    var now = _clock.GetCurrentInstant();
                    // The new row leaves IsTicketClosed and ResolvedDate unset, so it stays at the
                    // entity's defaults until a later auto-close or closed-ticket check updates
                    // it.
                    dbCwOversizedMailboxTickets.Add(new ConnectWiseOversizedMailboxEntity
                    {
                        TicketId = ticketId,
                        CreatedDate = now.ToDateTimeUtc(),
                        ExchangeAccountId = item.ExchangeAccountId,
                        ItemId = item.OrgItemId,
                        IsO365Account = item.IsO365Account
                    });

                    // add ticket info to export report
                    item.CwTicketFormatted = ticketId.ToString();
                    // The created time shown in the report is this run's clock time in UTC, not
                    // the dateEntered value from ConnectWise.
                    item.CwTicketCreatedAtFormatted = TicketDateFormatted(now.ToDateTimeUtc());
                    item.CwTicketResolvedAtFormatted = null;
                    // The status shown is the policy's status name, not one read back from
                    // ConnectWise.
                    item.CwTicketStatusFormatted = ticket.StatusName;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex,
                        $"Creating ticket for UPN {item.PrimaryEmailAddress} is failed.");
                }
            }
        }

        /// <summary>
        /// A null date gives an empty string. Otherwise the date is formatted with the invariant
        /// culture as a 12-hour time with a zero-padded hour, and the result is lowercased so that
        /// AM and PM appear as am and pm.
        /// </summary>
        private string TicketDateFormatted(DateTime? date)
        {
            if (date == null)
            {
                return "";
            }

            return date.Value.ToString("M/dd/yyyy hh:mmtt", CultureInfo.InvariantCulture).ToLower();
        }

        /// <summary>
        /// Gets the customers that have a ConnectWise company id and runs the action for each one
        /// in turn. The interruption point before each customer lets the task stop between
        /// customers. An exception from one customer is logged and the loop goes on to the next.
        /// </summary>
        private async Task RunCwIntegrationForCustomers(int userId, int selectedUserId,
            Func<UserInfo, Task> action)
        {
            var customers = GetCustomersWithCompanyId(userId, selectedUserId);
            _taskManager.Write($"Customers Count (with Company Id): {customers.Count()}.");
            if (!customers.Any())
            {
                _taskManager.Write("No customers which have ConnectWise Company Id setup.");
                return;
            }

            foreach (var customer in customers)
            {
                _taskManager.InterruptionPoint();
                _taskManager.Write($"Start for Customer: '{customer.UserName}'.");
                try
                {
                    await action(customer);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                _taskManager.Write($"End for Customer:'{customer.UserName}'.");
            }
        }

        private string GetOversizedMailboxTicketSummary(string primaryEmailAddress)
        {
            return $"Oversized Mailbox {primaryEmailAddress}";
        }

        /// <summary>
        /// This text is the initial description of a new ticket and also the note added to a ticket
        /// that was closed while its stored row was still open. WhenCreated is formatted with the
        /// invariant culture and is empty when null.
        /// </summary>
        private string GetOversizedMailboxTicketDescription(MailboxesSpaceReportItemExcelModel item)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Oversized Information:");
            sb.AppendLine(
                $"Date: {(item.WhenCreated != null ? item.WhenCreated.Value.ToString("MM.dd.yyyy hh-mm", CultureInfo.InvariantCulture) : "")}");
            sb.AppendLine($"Limit Size, GB:{item.LimitSizeInGBFormatted}");
            sb.AppendLine($"Usage Size, GB:{item.UsageSizeInGBFormatted}");
            sb.AppendLine($"Usage Size, %:{item.UsageSizePercentageFormatted}");
            AddArchivingInformation(sb, item);
            return sb.ToString();
        }

        /// <summary>
        /// Always starts with the reason line. It adds the mailbox details only when a report row
        /// is given, which is not the case for a missing mailbox.
        /// </summary>
        private string GetAutoCloseNote(string autoCloseReason, MailboxesSpaceReportItemExcelModel item)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Auto-Close Reason: {autoCloseReason}");
            if (item != null)
            {
                AddArchivingInformation(sb, item);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Appends the four lines shared by the ticket description and the auto-close note.
        /// </summary>
        private void AddArchivingInformation(StringBuilder sb, MailboxesSpaceReportItemExcelModel item)
        {
            sb.AppendLine($"User: {item.PrimaryEmailAddress}");
            sb.AppendLine($"Archive: {item.EnableArchivingFormatted}");
            sb.AppendLine($"Archive Mailbox Size: {item.ArchiveSizeInBytesFormatted}");
            sb.AppendLine($"Microsoft License: {item.MicrosoftLicense}");
        }

        /// <summary>
        /// Returns early when the settings helper reports that auto-ticket creation for risk
        /// detections is off for this organization's security settings and service level. Otherwise
        /// the result of the sync is stored on orgReportData. When the licence check fails,
        /// RiskDetectionsReportData is left unchanged.
        /// </summary>
        private void SyncRiskDetections(ConnectWiseSyncTaskInputDataModel inputData,
            OrganizationAzureSecuritySettings azureSecuritySettings,
            OrganizationServiceLevel orgServiceLevel, ConnectWisePolicySettingsModel orgConnectWiseSettings,
            Organization org, OrganizationO365Settings o365Settings,
            ConnectWiseSyncTaskReportData orgReportData, UserInfo userInfo,
            ConnectWiseApiClient connectWiseApiClient)
        {
            if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForRiskDetectionsDisabled(azureSecuritySettings,
                    orgServiceLevel))
            {
                _taskManager.Write($"Auto-Ticket Creation for Risk Detections Disabled. Package id:'{org.PackageId}'. " +
                                   $"Org id:'{org.Id}'.");
                return;
            }

            // External tenants skip the licence lookup, so they get null and are always synced.
            // Otherwise only Azure AD Premium P2, or an unknown licence, qualify.
            var azureADLicense = (!o365Settings.IsExternalTenantBool) ? GetCachedAzureADLicense(org.Id) : null;
            if (azureADLicense == null
                || azureADLicense is AzureADLicenseEnum.AzureADPremiumP2
                || azureADLicense is AzureADLicenseEnum.AzureADPremiumP2)
            {
                orgReportData.RiskDetectionsReportData = RunRiskDetectionsSyncForOrganization(org.Id,
                    userInfo.ConnectWiseCompanyId,
                    connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData
                );
            }
        }
    }
}
