/*
 * Reconciles ConnectWise tickets against the organization's current security findings: one group
 * of methods re-checks open tickets for missing domain DNS records and non-compliant DMARC
 * records, and another raises and retires tickets for Global Administrators without MFA. For
 * domain records, each stored record's ticket is fetched and, when ConnectWise reports it closed
 * or no longer reachable (404/403), the record is flagged closed and saved so a later scheduler
 * run can raise a new ticket. For Global Admins, the per-organization sync resolves each admin's
 * MFA state once and loads the open tracking records. It then creates tickets for admins lacking
 * MFA, auto-closes tickets for admins with MFA enabled or who left the role, and passes the
 * remaining open records to a manual-closure check. Failures are logged per item or per
 * organization so one bad ticket or admin does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Maps a missing DNS record kind to its report item type, e.g. SPF gives
        /// DomainSpfRecordsDoesNotExist; any value other than DKIM, SPF or DMARC throws
        /// NotImplementedException, so a newly added record kind must get its own case here.
        /// </summary>
        private static ConnectWiseSyncTicketsInfoReportDataItemType
                GetConnectWiseDomainTicketsReportItemType(ConnectWiseDomainRecordsDoesNotExistType type)
        {
            switch (type)
            {
                case ConnectWiseDomainRecordsDoesNotExistType.DKIM:
                    return ConnectWiseSyncTicketsInfoReportDataItemType.DomainDkimRecordsDoesNotExist;
                case ConnectWiseDomainRecordsDoesNotExistType.SPF:
                    return ConnectWiseSyncTicketsInfoReportDataItemType.DomainSpfRecordsDoesNotExist;
                case ConnectWiseDomainRecordsDoesNotExistType.DMARC:
                    return ConnectWiseSyncTicketsInfoReportDataItemType.DomainDmarcRecordsDoesNotExist;
                default:
                    throw new NotImplementedException(
                            $"{nameof(GetConnectWiseDomainTicketsReportItemType)} not implemented for domain record type: {type}.");
            }
        }

        /// <summary>
        /// Walks stored missing-domain-record entries and marks those whose ConnectWise ticket is
        /// closed or gone, persisting each change immediately through the ConnectWise controller.
        /// </summary>
        private async Task<IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem>>
                RunConnectWiseDomainsRecordsDoesNotExistTicketsVerify(
                        ConnectWiseApiClient connectWiseApiClient,
                        IEnumerable<ConnectWiseDomainRecordsDoesNotExist> connectWiseDomainsRecordsDoesNotExistTicketsToVerify)
        {
            // Null and empty input take the same early exit, so callers may pass either.
            if (connectWiseDomainsRecordsDoesNotExistTicketsToVerify == null ||
                !connectWiseDomainsRecordsDoesNotExistTicketsToVerify.Any())
            {
                _taskManager.Write("All domains records does not exist tickets are already verified.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write(
                    $"Start verifying '{connectWiseDomainsRecordsDoesNotExistTicketsToVerify.Count()}' domains" +
                    " records does not exist tickets at ConnectWise.");

            // Each entry has its own try/catch, so an API or database failure on one ticket is
            // logged and the loop moves on to the next.
            foreach (var connectWiseDomainsRecordsDoesNotExistTicket in connectWiseDomainsRecordsDoesNotExistTicketsToVerify)
            {
                try
                {
                    // Returns null when the ticket answered 404/403; in that case the helper has
                    // already flagged and saved the record.
                    var ticket = await
                            RunConnectWiseDomainsRecordsDoesNotExistTicketsVerifyGetTicket(
                                    connectWiseApiClient, connectWiseDomainsRecordsDoesNotExistTicket);

                    // The null-conditional check treats a null ticket as not closed, which keeps
                    // the 404/403 path from saving the record a second time.
                    if (ticket?.IsClosed == true)
                    {
                        _taskManager.Write(
                                $"Ticket with id:'{connectWiseDomainsRecordsDoesNotExistTicket.TicketId}' is closed. " +
                                $"The new ticket will be raised on next run of scheduler for domain id: " +
                                $"'{connectWiseDomainsRecordsDoesNotExistTicket.DomainId}' if it will be still required.");

                        // The flag is set on the in-memory entry before it is persisted, so the
                        // saved row reflects the closed state.
                        connectWiseDomainsRecordsDoesNotExistTicket.IsTicketClosed = true;
                        await _connectWiseController.Value.UpdateConnectWiseDomainRecordsDoesNotExist(
                                connectWiseDomainsRecordsDoesNotExistTicket);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception type is caught here, including ApiExceptions other than
                    // 404/403 that the helper rethrows.
                    _taskManager.WriteError(
                            ex,
                            $"Error on verify domain records does not exist ticket with id:" +
                            $"'{connectWiseDomainsRecordsDoesNotExistTicket.TicketId}'. " +
                            $"Domain Id:'{connectWiseDomainsRecordsDoesNotExistTicket.DomainId}'.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same verification loop as the missing-record version, applied to non-compliant DMARC
        /// entries and persisted through their own update call.
        /// </summary>
        private async Task<IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem>>
                RunConnectWiseDomainsWithNonCompliantDmarcRecordTicketsVerify(
                        ConnectWiseApiClient connectWiseApiClient,
                        IEnumerable<ConnectWiseDomainNonCompliantDmarcRecord> connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicketsToVerify)
        {
            // Null and empty input both log and return an empty sequence without calling
            // ConnectWise.
            if (connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicketsToVerify == null ||
                !connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicketsToVerify.Any())
            {
                _taskManager.Write("All domains with Non-Compliant DMARC records tickets are already verified.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write(
                    $"Start verifying '{connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicketsToVerify.Count()}' domains" +
                    " records does not exist tickets at ConnectWise.");

            foreach (var connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket in connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicketsToVerify)
            {
                try
                {
                    // A null result means the helper already handled a 404/403 response by
                    // flagging and saving the record.
                    var ticket = await ConnectWiseDomainNonCompliantDmarcRecordTicketsVerifyGetTicket(
                                    connectWiseApiClient, connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket);

                    // Only a ticket that ConnectWise reports as closed triggers the update; an
                    // open ticket leaves the record untouched for the next run.
                    if (ticket?.IsClosed == true)
                    {
                        _taskManager.Write(
                                $"Ticket with id:'{connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket.TicketId}' is closed. " +
                                $"The new ticket will be raised on next run of scheduler for domain id: " +
                                $"'{connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket.DomainId}' if it will be still required.");

                        connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket.IsTicketClosed = true;
                        await _connectWiseController.Value.UpdateConnectWiseDomainNonCompliantDmarcRecord(
                                connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket);
                    }
                }
                catch (Exception ex)
                {
                    // Logs and continues, so the remaining DMARC entries are still checked after
                    // one fails.
                    _taskManager.WriteError(
                            ex,
                            $"Error on verify domain records does not exist ticket with id:" +
                            $"'{connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket.TicketId}'. " +
                            $"Domain Id:'{connectWiseDomainsRecordsWithNonCompliantDmarcRecordsTicket.DomainId}'.");
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the ConnectWise ticket for a DMARC entry; the method is async only because the
        /// 404/403 branch awaits the database update, while GetTicket itself is called
        /// synchronously.
        /// </summary>
        private async Task<ConnectWiseApiTicket> ConnectWiseDomainNonCompliantDmarcRecordTicketsVerifyGetTicket(
                        ConnectWiseApiClient? connectWiseApiClient,
                        ConnectWiseDomainNonCompliantDmarcRecord connectWiseDomainNonCompliantDmarcRecord)
        {
            try
            {
                // A null TicketId is sent as 0 rather than skipped, so the lookup still goes to
                // ConnectWise.
                return connectWiseApiClient!.GetTicket(connectWiseDomainNonCompliantDmarcRecord.TicketId ?? 0);
            }
            catch (ConnectWiseProxy.GeneratedProxy.ApiException exception)
            {
                // Not found and forbidden are both treated as "ticket is gone": the record is
                // closed locally instead of failing the run.
                if (exception.StatusCode is 404 or 403)
                {
                    _taskManager.WriteWarning(
                            $"Ticket with id:'{connectWiseDomainNonCompliantDmarcRecord.TicketId}' is doesn't exist anymore or " +
                            $"access is forbidden. " +
                            $"The new ticket will be raised on next run of scheduler for domain id: " +
                            $"'{connectWiseDomainNonCompliantDmarcRecord.DomainId}' if it will be still required." +
                            $"ConnectWise Exception:" +
                            $"{ParseConnectWiseApiException(exception)}");

                    // Marking the record closed here removes it from later verify passes and lets
                    // a fresh ticket be raised if the problem persists.
                    connectWiseDomainNonCompliantDmarcRecord.IsTicketClosed = true;
                    await _connectWiseController.Value.UpdateConnectWiseDomainNonCompliantDmarcRecord(
                            connectWiseDomainNonCompliantDmarcRecord);

                    // Null tells the caller there is no ticket to inspect.
                    return null;
                }

                // Other API status codes propagate unchanged to the caller's per-item catch.
                throw;
            }
        }

        /// <summary>
        /// Same lookup and 404/403 handling as the DMARC helper, but for missing-record entries and
        /// their own update method.
        /// </summary>
        private async Task<ConnectWiseApiTicket> RunConnectWiseDomainsRecordsDoesNotExistTicketsVerifyGetTicket(
                        ConnectWiseApiClient connectWiseApiClient,
                        ConnectWiseDomainRecordsDoesNotExist connectWiseDomainRecordsDoesNotExist)
        {
            try
            {
                // TicketId null falls back to 0 here as well.
                return connectWiseApiClient.GetTicket(connectWiseDomainRecordsDoesNotExist.TicketId ?? 0);
            }
            catch (ConnectWiseProxy.GeneratedProxy.ApiException exception)
            {
                // Treating 403 like 404 means a ticket the API account can no longer read is also
                // considered closed.
                if (exception.StatusCode is 404 or 403)
                {
                    _taskManager.WriteWarning(
                            $"Ticket with id:'{connectWiseDomainRecordsDoesNotExist.TicketId}' is doesn't exist anymore or " +
                            $"access is forbidden. " +
                            $"The new ticket will be raised on next run of scheduler for domain id: " +
                            $"'{connectWiseDomainRecordsDoesNotExist.DomainId}' if it will be still required." +
                            $"ConnectWise Exception:" +
                            $"{ParseConnectWiseApiException(exception)}");

                    connectWiseDomainRecordsDoesNotExist.IsTicketClosed = true;
                    await _connectWiseController.Value.UpdateConnectWiseDomainRecordsDoesNotExist(
                            connectWiseDomainRecordsDoesNotExist);

                    // The caller's closed check sees null and does nothing further.
                    return null;
                }

                // Rethrowing keeps the original stack trace for the caller's error log.
                throw;
            }
        }

        /// <summary>
        /// Runs the full Global Admin MFA reconciliation for one organization and returns the
        /// report items produced by the create and auto-close steps. Worked example: admins A
        /// (Disabled, no open record), B (Enabled, open record) and C (NotRegistered, open record),
        /// plus an open record for D who is no longer an admin. A gets a new ticket; B and D are
        /// auto-closed; C's record goes to the manual-closure check.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunGlobalAdminsWithoutMfaSyncForOrganization(
                int orgId,
                string customerConnectWiseCompanyId,
                ConnectWiseApiClient? connectWiseApiClient,
                ConnectWisePolicySettingsModel connectWisePolicySettings,
                OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
                ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start global admins without MFA sync for organization id:{orgId}.");

            var result = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                // Admins without an Azure object id are dropped because every later match against
                // tracking records uses that id as the key.
                var globalAdmins = _organizationController.Value.GetOrganizationGlobalAdministratorUsers(orgId);
                var globalAdminsWithAzureObjectId = globalAdmins?
                        .Where(a => !string.IsNullOrWhiteSpace(a.AzureObjectId))
                        .ToList();

                // Returning here skips all closing steps too, so open records are not touched when
                // no admin has an object id; the finally block still logs the end message.
                if (globalAdminsWithAzureObjectId == null || !globalAdminsWithAzureObjectId.Any())
                {
                    _taskManager.Write("No Global Administrator users found.");
                    return result;
                }

                // Resolve MFA state for each admin once
                var mfaStateByObjectId = new Dictionary<string, SecurityComplianceUserMfaState?>();

                foreach (var admin in globalAdminsWithAzureObjectId)
                {
                    // The ContainsKey guard means two admin entries sharing one object id trigger
                    // only one MFA lookup.
                    if (!mfaStateByObjectId.ContainsKey(admin.AzureObjectId!))
                    {
                        var mfaState = _securityComplianceService.Value.GetUserMfaState(orgId, admin);
                        // A null state is still cached below; since it matches none of Disabled,
                        // NotRegistered or Enabled, that admin is neither ticketed nor
                        // auto-closed, and any open record for them goes to the manual-closure
                        // check.
                        if (mfaState == null)
                        {
                            _taskManager.WriteWarning(
                                    $"MFA state could not be resolved for Global Admin id: {admin.AccountId}. " +
                                    $"UPN: {admin.UserPrincipalName}. User will be skipped.");
                        }

                        mfaStateByObjectId[admin.AzureObjectId!] = mfaState;
                    }
                }

                // userIds null loads every open record for the organization, which is needed to
                // find stale users who are no longer admins.
                var allOpenRecords = _connectWiseController.Value.GetConnectWiseGlobalAdminsWithoutMfa(
                        orgId, userIds: null, isTicketClosed: false);

                var currentAdminObjectIdSet = globalAdminsWithAzureObjectId
                        .Select(a => a.AzureObjectId!)
                        .ToHashSet();

                // Only Disabled and NotRegistered count as missing MFA; every other value,
                // including null, is excluded.
                var adminsToAdd = globalAdminsWithAzureObjectId
                        .Where(a =>
                            mfaStateByObjectId.TryGetValue(a.AzureObjectId!, out var state) &&
                            (state == SecurityComplianceUserMfaState.Disabled ||
                            state == SecurityComplianceUserMfaState.NotRegistered))
                        .ToList();

                if (adminsToAdd.Any())
                {
                    // Admins who already have an open record are skipped so repeated runs do not
                    // raise duplicate tickets for the same user.
                    var notYetOpenAdmins = adminsToAdd
                            .Where(a => allOpenRecords.All(r => r.UserId != a.AzureObjectId))
                            .ToList();

                    _taskManager.Write(
                            $"Global Admins Without MFA to Sync Count: {notYetOpenAdmins.Count}.");

                    // The add method runs even when every candidate already has a record; it then
                    // just logs and returns nothing.
                    result.Items.AddRange(
                            RunGlobalAdminsWithoutMfaSyncAddingToConnectWise(
                                    orgId,
                                    customerConnectWiseCompanyId,
                                    connectWiseApiClient,
                                    connectWisePolicySettings,
                                    notYetOpenAdmins,
                                    mfaStateByObjectId,
                                    organizationAzureSecuritySettings,
                                    inputData));
                }

                // Forward: MFA confirmed Enabled — auto-close
                var mfaEnabledObjectIds = globalAdminsWithAzureObjectId
                        .Where(a =>
                            mfaStateByObjectId.TryGetValue(a.AzureObjectId!, out var state) &&
                            state == SecurityComplianceUserMfaState.Enabled)
                        .Select(a => a.AzureObjectId!)
                        .ToList();

                // Reverse: stale — user is no longer a Global Admin
                var staleOpenObjectIds = allOpenRecords
                        .Select(r => r.UserId)
                        .Where(id => !currentAdminObjectIdSet.Contains(id))
                        .ToHashSet();

                // Distinct keeps a user id that is both Enabled and stale from being processed
                // twice; the stale set is also passed on separately.
                var userIdsToAutoClose = mfaEnabledObjectIds
                        .Concat(staleOpenObjectIds)
                        .Distinct()
                        .ToList();

                // Auto-close all ConnectWise tickets for admins that now have MFA enabled
                // or are no longer a Global Admin
                if (userIdsToAutoClose.Any())
                {
                    result.Items.AddRange(
                            RunAutoCloseGlobalAdminsWithoutMfaTickets(
                                    orgId,
                                    connectWisePolicySettings,
                                    connectWiseApiClient!,
                                    userIdsToAutoClose,
                                    staleOpenObjectIds,
                                    inputData.TestMode));
                }

                // Remaining open records: check whether their tickets were closed manually
                var manuallyClosedRecords = allOpenRecords
                        .Where(r => !userIdsToAutoClose.Contains(r.UserId))
                        .ToList();

                // Receives only open records not handed to auto-close, e.g. C in the example
                // above, plus any admin whose MFA state could not be resolved.
                SyncGlobalAdminsWithoutMfaManuallyClosedTickets(
                        manuallyClosedRecords,
                        connectWiseApiClient!);
            }
            catch (Exception ex)
            {
                // Any failure aborts the remaining steps for this organization only; items already
                // added to the result are still returned.
                _taskManager.WriteError(ex, $"Error on global admins without MFA sync for organization id:{orgId}.");
            }
            finally
            {
                // Runs on the early return as well, so every start message has a matching end
                // message.
                _taskManager.Write($"End global admins without MFA sync for organization id:{orgId}.");
            }

            return result;
        }

        /// <summary>
        /// Creates one ConnectWise ticket and one tracking record per admin lacking MFA, or in test
        /// mode only builds report items describing what would be created.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunGlobalAdminsWithoutMfaSyncAddingToConnectWise(
                int orgId,
                string customerConnectWiseCompanyId,
                ConnectWiseApiClient? connectWiseApiClient,
                ConnectWisePolicySettingsModel connectWisePolicySettings,
                List<ExchangeAccount>? adminsToAdd,
                Dictionary<string, SecurityComplianceUserMfaState?> mfaStateByObjectId,
                OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
                ConnectWiseSyncTaskInputDataModel inputData)
        {
            // Null and empty lists both log and return an empty sequence.
            if (adminsToAdd == null || !adminsToAdd.Any())
            {
                _taskManager.Write("All global admins without MFA are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{adminsToAdd.Count}' global admins without MFA to ConnectWise.");

            foreach (var admin in adminsToAdd)
            {
                try
                {
                    // Board, type, subtype and budget come from the Global Admin policy settings,
                    // while priority always uses the high incident priority.
                    var ticketModel = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = BuildGlobalAdminWithoutMfaSummary(admin),
                        InitialDescription = BuildGlobalAdminWithoutMfaInitialDescription(
                                admin,
                                mfaStateByObjectId.GetValueOrDefault(admin.AzureObjectId!)),
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketGlobalAdminWithoutMfaBoardName,
                        TypeName = connectWisePolicySettings.TicketGlobalAdminWithoutMfaTypeName,
                        SubTypeName = connectWisePolicySettings.TicketGlobalAdminWithoutMfaSubTypeName,
                        PriorityName = connectWisePolicySettings.TicketIncidentPriorityHigh,
                        BudgetHours = connectWisePolicySettings.TicketGlobalAdminWithoutMfaBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                    };

                    // The report item copies the ticket fields so test-mode output shows the exact
                    // ticket that would be sent.
                    var reportItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.GlobalAdminWithoutMfa,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                        Summary = ticketModel.Summary,
                        InitialDescription = ticketModel.InitialDescription,
                        CompanyIdentifier = ticketModel.CompanyIdentifier,
                        BoardName = ticketModel.BoardName,
                        TypeName = ticketModel.TypeName,
                        SubTypeName = ticketModel.SubTypeName,
                        PriorityName = ticketModel.PriorityName,
                        BudgetHours = ticketModel.BudgetHours,
                        ContactEmailAddress = ticketModel.ContactEmailAddress
                    };

                    // In test mode no ticket, tracking record or search import is made, and the
                    // report item is added without a TicketId.
                    if (!inputData.TestMode)
                    {
                        // The returned id is stored on both the report item and the tracking
                        // record, linking later verify and close runs to this ticket.
                        var ticketId = connectWiseApiClient!.CreateTicket(ticketModel);
                        reportItem.TicketId = ticketId;

                        // ItemId holds the organization id and UserId the Azure object id, which
                        // is what the open-record filter in the sync method compares against.
                        var record = new ConnectWiseGlobalAdminWithoutMfa
                        {
                            ItemId = orgId,
                            TicketId = ticketId,
                            UserId = admin.AzureObjectId!,
                            IsTicketClosed = false,
                            CreatedDate = DateTime.Now
                        };

                        // Once saved, this open record keeps the admin out of future creation runs
                        // until it is closed.
                        _connectWiseController.Value.AddConnectWiseGlobalAdminWithoutMfa(record);
                        // The search import runs only after the tracking record is saved; if an
                        // earlier step throws, it is skipped.
                        ImportTicketToAzureSearch(ticketId, inputData);
                    }

                    // An item is added only when all preceding steps for this admin succeeded.
                    result.Add(reportItem);
                }
                catch (Exception ex)
                {
                    // An admin that failed is logged and left out of the result; the loop
                    // continues with the next one.
                    _taskManager.WriteError(ex, $"Error on adding global admin without MFA with id:'{admin.AzureObjectId}'.");
                }
            }

            return result;
        }

        private static string BuildGlobalAdminWithoutMfaSummary(ExchangeAccount admin)
        {
            return $"Global Admin Without MFA - {admin.UserPrincipalName}";
        }

        /// <summary>
        /// Builds the five-line ticket body from the admin's identity fields and resolved MFA
        /// state, with each line ended by AppendLine's environment newline.
        /// </summary>
        private static string BuildGlobalAdminWithoutMfaInitialDescription(
                ExchangeAccount admin,
                SecurityComplianceUserMfaState? mfaState)
        {
            var description = new StringBuilder();
            // Null fields render as empty values so every label line is always present.
            description.AppendLine($"Display Name: {admin.DisplayName ?? string.Empty}");
            description.AppendLine($"User Principal Name: {admin.UserPrincipalName ?? string.Empty}");
            description.AppendLine($"Azure Object Id: {admin.AzureObjectId ?? string.Empty}");
            description.AppendLine("Role: Global Administrator");
            // The enum name is written as is, e.g. "MFA State: NotRegistered"; a null state gives
            // an empty value.
            description.AppendLine($"MFA State: {mfaState?.ToString() ?? string.Empty}");
            return description.ToString();
        }
    }
}
