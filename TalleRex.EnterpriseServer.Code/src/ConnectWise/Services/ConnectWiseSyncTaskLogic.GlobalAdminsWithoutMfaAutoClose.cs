/*
 * For one organization, this code reconciles stored records of global admins without MFA with
 * their tickets in ConnectWise. RunAutoCloseGlobalAdminsWithoutMfaTickets loads the stored records
 * for the given user ids and fetches each ticket. A ticket already in a closed board status only
 * has its record marked closed. Otherwise, if the policy allows it, the ticket is moved to the
 * configured status, its record is marked closed, a note is added and a report item is returned.
 * SyncGlobalAdminsWithoutMfaManuallyClosedTickets marks open records closed when their ticket now
 * has a closed status. Both methods fetch tickets through GetGlobalAdminWithoutMfaTicket, which
 * closes and saves the record itself when the ticket is missing or forbidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Returns only the auto-close actions it reports on. A failure on one record is logged and
        /// the loop moves on to the next record. A failure in loading or enumerating the records is
        /// logged once, and the items collected so far are returned. When testMode is true,
        /// ConnectWise is not changed and no auto-close is saved, but report items are still
        /// produced for the tickets that would be closed.
        /// </summary>
        public IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunAutoCloseGlobalAdminsWithoutMfaTickets(
            int orgId,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            List<string> userIdsToAutoClose,
            HashSet<string> roleRemovedUserIds,
            bool testMode)
        {
            ITaskManager taskManager = _taskManager;

            taskManager.Write($"Number of global admin without MFA records for auto-closing check: {userIdsToAutoClose?.Count ?? 0}.");

            // A null or empty list returns before the start and end log lines, so those lines
            // appear only when there are records to check.
            if (userIdsToAutoClose == null || !userIdsToAutoClose.Any())
            {
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            List<ConnectWiseSyncTicketsInfoReportDataItem> reportItems = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write("Start auto-closing global admin without MFA tickets.");
            try
            {
                // The query sits inside the outer try, so an error while loading or enumerating
                // records ends the whole run instead of a single iteration.
                foreach (ConnectWiseGlobalAdminWithoutMfa record in _connectWiseController.Value.GetConnectWiseGlobalAdminsWithoutMfa(orgId, userIdsToAutoClose, false))
                {
                    try
                    {
                        ConnectWiseApiTicket ticket = GetGlobalAdminWithoutMfaTicket(connectWiseApiClient, record);
                        // A null ticket means the ticket was not found or access was denied. The
                        // helper has already marked and saved the record as closed.
                        if (ticket is null)
                        {
                            continue;
                        }

                        // Is status of the ticket closed? If yes, mark the ticket as closed and do not perform any action on it.
                        ConnectWiseApiBoardStatusInfo ticketCurrentBoardStatus = connectWiseApiClient.GetBoardStatus(
                            ticket.Status.Id, ticket.Board.Id);
                        taskManager.Write($"Ticket '{record.TicketId}' is {(ticketCurrentBoardStatus.ClosedStatus ? "closed" : "not closed yet")}. Current Status: '{ticket.Status.Name}'.");

                        // This check comes before the policy and testMode checks. A ticket that is
                        // already closed is therefore recorded as closed even when auto-close is
                        // disabled or the run is in test mode.
                        if (ticketCurrentBoardStatus.ClosedStatus)
                        {
                            record.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseGlobalAdminWithoutMfa(record);
                            continue;
                        }

                        // Auto-Close Global Admins Without MFA Tickets?
                        taskManager.Write($"Auto-Close Global Admins Without MFA Enabled: {connectWisePolicySettings.TicketGlobalAdminWithoutMfaAutoCloseEnabled}");

                        // With auto-close disabled, open tickets are left untouched and produce no
                        // report item.
                        if (!connectWisePolicySettings.TicketGlobalAdminWithoutMfaAutoCloseEnabled)
                        {
                            continue;
                        }

                        // Auto-Close Global Admins Without MFA Status Name is set in the ConnectWise Settings?
                        if (string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketGlobalAdminWithoutMfaAutoCloseStatusName))
                        {
                            _taskManager.WriteWarning($"Global Admin Without MFA Ticket Auto-Close Status Name is empty at ConnectWisePolicy.");
                            continue;
                        }

                        //Find name of the defined status at policy settings
                        var boardsMetadata = connectWiseApiClient.GetBoardStatuses(ticket.Board.Id);
                        int? statusButClosed = null;
                        // Both names are trimmed and compared without regard to case, so a policy
                        // value of " Resolved " matches a board status named "resolved". If
                        // several statuses match, the first one returned for the board is used.
                        ConnectWiseApiBoardStatusInfo statusInfo = boardsMetadata.FirstOrDefault(x => string.Equals(x.Name.Trim(), connectWisePolicySettings.TicketGlobalAdminWithoutMfaAutoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));
                        if (statusInfo != null)
                        {
                            // The ticket is updated only on this path, so statusButClosed always
                            // holds a board status id when UpdateTicketStatus is called.
                            statusButClosed = statusInfo.Id;
                        }
                        else
                        {
                            _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                $"'{connectWisePolicySettings.TicketGlobalAdminWithoutMfaAutoCloseStatusName}' at board '{ticket.Board.Name}'.");
                            continue;
                        }

                        // PERFORM THE ACTION
                        if (!testMode)
                        {
                            // Update ticket status
                            connectWiseApiClient.UpdateTicketStatus(record.TicketId, statusButClosed);

                            // Mark the ticket as closed at the database
                            record.IsTicketClosed = true;
                            // The ticket status is changed before the record is saved. If
                            // UpdateTicketStatus throws, the record stays open and the ticket is
                            // tried again on a later run.
                            _connectWiseController.Value.UpdateConnectWiseGlobalAdminWithoutMfa(record);

                            // Add ticket note
                            // Message depends on whether MFA was enabled or the account was removed/role removed
                            string noteText = roleRemovedUserIds != null && roleRemovedUserIds.Contains(record.UserId)
                                ? GlobalAdminWithoutMfaTicket_AutoClosedRoleRemovedByCYNEDEX
                                : GlobalAdminWithoutMfaTicket_AutoClosedMfaEnabledByCYNEDEX;

                            // If adding the note throws, the ticket and its record are already
                            // closed. The exception then skips the report item for this ticket.
                            connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel()
                            {
                                TicketId = record.TicketId,
                                Text = noteText,
                                MarkAsDiscussion = true
                            });
                        }

                        // Add ticket to report items.
                        reportItems.Add(new ConnectWiseSyncTicketsInfoReportDataItem()
                        {
                            Type = ConnectWiseSyncTicketsInfoReportDataItemType.GlobalAdminWithoutMfa,
                            Action = ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose,
                            TicketId = ticket.Id,
                            Summary = ticket.Summary,
                            InitialDescription = ticket.InitialDescription,
                            CompanyIdentifier = ticket.CompanyIdentifier,
                            BoardName = ticket.Board?.Name,
                            TypeName = ticket.Type?.Name,
                            SubTypeName = ticket.SubType?.Name,
                            PriorityName = ticket.PriorityName,
                            BudgetHours = ticket.BudgetHours,
                            ContactEmailAddress = ticket.ContactEmailAddress
                        });
                    }
                    catch (Exception iEx)
                    {
                        // The exception is logged with the ticket id and processing continues, so
                        // the returned list holds only tickets whose steps all completed.
                        _taskManager.WriteError(iEx, $"Error on auto-closing global admin without MFA ticket with id '{record.TicketId}' for organization id:{orgId}.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so the caller always gets a list back,
                // possibly a partial one.
                _taskManager.WriteError(ex, $"Error on auto-closing global admin without MFA tickets for organization id:{orgId}.");
            }
            finally
            {
                // The end line is written even when the outer catch has handled an error.
                _taskManager.Write("End of auto-closing global admin without MFA tickets.");
            }

            return reportItems;
        }

        // ---------- HELPERS ----------

        // Tries to find global admin without MFA ticket, but does not throw exception if ticket was not found.
        private ConnectWiseApiTicket GetGlobalAdminWithoutMfaTicket(
            ConnectWiseApiClient connectWiseApiClient, ConnectWiseGlobalAdminWithoutMfa record)
        {
            // Callers treat a null return as "nothing left to act on". Only 404 and 403 API
            // responses become null. Other ApiException status codes are rethrown, and exceptions
            // of other types pass straight through to the caller's handler.
            try
            {
                return connectWiseApiClient.GetTicket(record.TicketId);
            }
            catch (global::ConnectWiseProxy.GeneratedProxy.ApiException iSyncCwEx)
            {
                if (iSyncCwEx.StatusCode == 404 || iSyncCwEx.StatusCode == 403)
                {
                    _taskManager.Write($"Ticket with id:'{record.TicketId}' doesn't exist anymore or access is forbidden. " +
                        $"The ticket will be marked as closed in the database. " +
                        $"ConnectWise Exception: {ParseConnectWiseApiException(iSyncCwEx)}");
                    // The record is saved as closed here, whatever testMode the caller is running
                    // in, because this helper has no test-mode flag.
                    record.IsTicketClosed = true;
                    _connectWiseController.Value.UpdateConnectWiseGlobalAdminWithoutMfa(record);
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        // Checks if an open Global Admin without MFA ticket has been manually closed in ConnectWise.
        private void SyncGlobalAdminsWithoutMfaManuallyClosedTickets(List<ConnectWiseGlobalAdminWithoutMfa> openRecords, ConnectWiseApiClient connectWiseApiClient)
        {
            // There is no report output and no test-mode check. Each record is checked on its own,
            // and any failure becomes a warning so the remaining records are still checked.
            foreach (ConnectWiseGlobalAdminWithoutMfa record in openRecords)
            {
                try
                {
                    ConnectWiseApiTicket ticket = GetGlobalAdminWithoutMfaTicket(connectWiseApiClient, record);

                    if (ticket is null)
                    {
                        // Ticket was deleted in ConnectWise — already marked as closed in GetGlobalAdminWithoutMfaTicket.
                        continue;
                    }

                    ConnectWiseApiBoardStatusInfo ticketCurrentBoardStatus = connectWiseApiClient.GetBoardStatus(
                        ticket.Status.Id, ticket.Board.Id);

                    // Records whose ticket is still in an open status are left unchanged and are
                    // not saved.
                    if (ticketCurrentBoardStatus.ClosedStatus)
                    {
                        _taskManager.Write($"Ticket '{record.TicketId}' for Global Admin '{record.UserId}' was manually closed in ConnectWise. " +
                            $"Marking as closed in DB so it will be re-created on next run.");
                        record.IsTicketClosed = true;
                        _connectWiseController.Value.UpdateConnectWiseGlobalAdminWithoutMfa(record);
                    }
                }
                catch (Exception iEx)
                {
                    // Only the exception message is logged, not the exception object, so the stack
                    // trace is not written.
                    _taskManager.WriteWarning($"Warning: could not check CW status for ticket '{record.TicketId}', Global Admin '{record.UserId}'. Details: {iEx.Message}");
                }
            }
        }
    }
}
