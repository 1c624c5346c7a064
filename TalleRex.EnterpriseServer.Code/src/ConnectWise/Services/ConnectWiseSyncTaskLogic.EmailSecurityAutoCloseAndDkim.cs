/*
 * Two reconciliation passes run between ConnectWise tickets and Microsoft 365 state. The first
 * walks stored email security alert records, reads each linked ticket and its board status, and
 * brings the two sides into line: a closed ticket causes the security alert to be resolved with a
 * note, and a resolved or dismissed alert causes the open ticket to be moved to a closing status.
 * The second finds Office 365 domains whose Exchange Online DKIM signing is off, opens a ticket
 * for each domain that has no tracked record yet, and passes the already tracked records to a
 * verification step. In test mode neither pass writes to ConnectWise, Microsoft services or the
 * database, but both still return report items describing the intended actions. Every pass logs
 * through _taskManager and catches exceptions per item, so one failing alert or domain does not
 * stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Auto-Close/Auto-Resolve Email Security Alerts

        /// <summary>
        /// Returns one report item per alert that was auto-resolved or auto-closed, or that would
        /// have been in test mode; alerts that are skipped, already settled or only flagged as
        /// closed produce no item.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunAutoCloseEmailSecurityAlerts(
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            IEnumerable<ConnectWiseEmailSecurityAlert> connectWiseEmailSecurityAlerts,
            bool testMode)
        {
            // A null sequence is logged as 0; Count(), Any() and the foreach below may each
            // enumerate the sequence separately.
            _taskManager.Write(
                $"Number of email security alerts for auto-closing checking: " +
                $"{(connectWiseEmailSecurityAlerts != null ? connectWiseEmailSecurityAlerts.Count() : 0)}.");

            // Returns an empty sequence rather than null, so the caller can append the result
            // without a null check.
            if (connectWiseEmailSecurityAlerts == null || !connectWiseEmailSecurityAlerts.Any())
            {
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            List<ConnectWiseSyncTicketsInfoReportDataItem>
                        connectWiseSyncTicketsInfoReportDataItems =
                            new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start auto-closing email security alerts.");
            // The outer try covers failures outside the per-alert handler, such as an exception
            // while enumerating the sequence; items gathered before such a failure are still
            // returned.
            try
            {
                foreach (var connectWiseEmailSecurityAlert in connectWiseEmailSecurityAlerts)
                {
                    // Per-alert handler: an exception here is logged with the alert id and the
                    // loop moves on to the next alert.
                    try
                    {
                        // A null ticket means ConnectWise answered 404 or 403; the helper has
                        // already flagged and saved this alert as closed, so nothing remains to do
                        // for it.
                        var connectWiseApiTicket = RunAutoCloseEmailSecurityAlertsGetTicket(connectWiseApiClient,
                            connectWiseEmailSecurityAlert);
                        if (connectWiseApiTicket == null)
                        {
                            continue;
                        }

                        // The board status decides the direction: a closed ticket leads to
                        // resolving the security alert, an open ticket may lead to closing the
                        // ticket.
                        var connectWiseApiBoardStatusInfo =
                            connectWiseApiClient.GetBoardStatus(connectWiseApiTicket.Status.Id,
                                connectWiseApiTicket.Board.Id);

                        _taskManager.Write($"Ticket '{connectWiseEmailSecurityAlert.TicketId}' is " +
                                              $"{(connectWiseApiBoardStatusInfo.ClosedStatus ? "closed" : "not closed yet")}. " +
                                              $"Current Status: '{connectWiseApiTicket.Status.Name}'");

                        if (connectWiseApiBoardStatusInfo.ClosedStatus)
                        {
                            // If the email security alert policy is disabled, we just update the IsTicketClosed field in the database
                            if (!connectWisePolicySettings.TicketEmailSecurityAlertAutoCloseEnabled)
                            {
                                // With auto-close disabled, a closed ticket only sets
                                // IsTicketClosed and saves it; the security alert is left as it is
                                // and no report item is added.
                                connectWiseEmailSecurityAlert.IsTicketClosed = true;
                                _connectWiseController.Value.UpdateConnectWiseEmailSecurityAlert(connectWiseEmailSecurityAlert);
                                continue;
                            }

                            // If the email security alert policy is enabled, check for auto-resolving the email security alert
                            Thread.Sleep(1000);
                            // This point is reached after the one-second pause above, which is
                            // taken per alert, so ten alerts in this state add at least ten
                            // seconds to the run.
                            _taskManager.Write($"Checking Email Security Alert id: " +
                                                  $"'{connectWiseEmailSecurityAlert.EmailSecurityAlertId}' for auto-close status.");
                            // The alert is looked up by the record's ItemId together with the
                            // stored security alert id.
                            var securityAlert =
                                _microsoftOnlineServicesController.Value.GetSecurityAlertById(
                                    connectWiseEmailSecurityAlert.ItemId,
                                    connectWiseEmailSecurityAlert.EmailSecurityAlertId);
                            // A missing alert, or one already Resolved or Dismissed, needs no
                            // update: the record is flagged closed and saved, and no report item
                            // is added.
                            if (securityAlert == null ||
                                securityAlert.Status?.EnumValue == SecurityAlertStatus.Resolved ||
                                securityAlert.Status?.EnumValue == SecurityAlertStatus.Dismissed)
                            {
                                _taskManager.Write($"Email Security Alert id: '{connectWiseEmailSecurityAlert.EmailSecurityAlertId}' is " +
                                                      $"{(securityAlert != null ? $"already resolved (Status: '{securityAlert.Status?.EnumValue}')" : "not found")}.");
                                connectWiseEmailSecurityAlert.IsTicketClosed = true;
                                _connectWiseController.Value.UpdateConnectWiseEmailSecurityAlert(connectWiseEmailSecurityAlert);
                                continue;
                            }

                            // In test mode the alert status, ticket note and IsTicketClosed flag
                            // are all left unchanged, but the report item below is still added, so
                            // a test run lists the alerts it would resolve.
                            if (!testMode)
                            {
                                // Change security alert status to Resolved with additional comment
                                _microsoftOnlineServicesController.Value.UpdateSecurityAlertStatus(
                                    connectWiseEmailSecurityAlert.ItemId,
                                    new SecurityAlertUpdateStatusModel
                                    {
                                        Id = connectWiseEmailSecurityAlert.EmailSecurityAlertId,
                                        Status = SecurityAlertStatus.Resolved,
                                        Comments = new[] { EmailSecurityAlert_AutoClosed },
                                        VendorInformation = securityAlert.VendorInformation == null
                                            ? null
                                            : new SecurityAlertVendorInformation
                                            {
                                                Provider = securityAlert.VendorInformation?.Provider,
                                                Vendor = securityAlert.VendorInformation?.Vendor
                                            }
                                    });

                                // Add note on ticket
                                connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                                {
                                    TicketId = connectWiseEmailSecurityAlert.TicketId,
                                    Text = EmailSecurityAlert_AutoClosed,
                                    MarkAsDiscussion = true
                                });

                                // The flag is saved only after both remote calls return; if either
                                // throws, the per-alert catch logs it and the record stays
                                // unflagged.
                                connectWiseEmailSecurityAlert.IsTicketClosed = true;
                                _connectWiseController.Value.UpdateConnectWiseEmailSecurityAlert(connectWiseEmailSecurityAlert);
                            }

                            // The report item uses the ticket fetched at the start of this
                            // iteration, so it reflects the ticket as read before this run changed
                            // anything.
                            connectWiseSyncTicketsInfoReportDataItems
                                .Add(new ConnectWiseSyncTicketsInfoReportDataItem
                                {
                                    Type = ConnectWiseSyncTicketsInfoReportDataItemType.EmailSecurityAlert,
                                    Action = ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose,
                                    TicketId = connectWiseApiTicket.Id,
                                    Summary = connectWiseApiTicket.Summary,
                                    InitialDescription = connectWiseApiTicket.InitialDescription,
                                    CompanyIdentifier = connectWiseApiTicket.CompanyIdentifier,
                                    BoardName = connectWiseApiTicket.Board?.Name,
                                    TypeName = connectWiseApiTicket.Type?.Name,
                                    SubTypeName = connectWiseApiTicket.SubType?.Name,
                                    PriorityName = connectWiseApiTicket.PriorityName,
                                    BudgetHours = connectWiseApiTicket.BudgetHours,
                                    ContactEmailAddress = connectWiseApiTicket.ContactEmailAddress
                                });
                        }
                        else
                        {
                            // Check for auto-closing ConnectWise ticket
                            // If the email security alert policy is disabled, we do nothing
                            // i.e. we don't care about the actual security alert state
                            // because we check the security alert policy `on creation`
                            if (!connectWisePolicySettings.TicketEmailSecurityAlertAutoCloseEnabled)
                            {
                                // With auto-close disabled, an open ticket is left untouched
                                // whatever state its security alert is in.
                                continue;
                            }

                            // If the email security alert policy is enabled, check for auto-closing the ConnectWise ticket
                            Thread.Sleep(1000);
                            // Same lookup as in the closed-ticket branch, made after its own
                            // one-second pause.
                            var securityAlert = _microsoftOnlineServicesController.Value.GetSecurityAlertById(
                                 connectWiseEmailSecurityAlert.ItemId,
                                 connectWiseEmailSecurityAlert.EmailSecurityAlertId);
                            _taskManager.Write($"Email Security Alert id: '{connectWiseEmailSecurityAlert.EmailSecurityAlertId}' " +
                                                  $"{(securityAlert != null ? $"has status: '{securityAlert.Status?.EnumValue}')" : "not found")}.");

                            // Only Resolved or Dismissed lets the ticket close; unlike the
                            // closed-ticket branch, a missing alert here keeps the ticket open.
                            // For example, an alert with status InProgress skips to the next
                            // record.
                            if (securityAlert == null ||
                                (securityAlert.Status?.EnumValue != SecurityAlertStatus.Resolved &&
                                 securityAlert.Status?.EnumValue != SecurityAlertStatus.Dismissed))
                            {
                                // We cannot auto-close the ticket because the alert on AzureAD has a different status
                                // we don't change the ticket status
                                // we just continue with the rest of the tickets
                                continue;
                            }

                            // Statuses are read from the ticket's own board, so the configured
                            // status name is matched separately on each board.
                            var connectWiseApiBoardStatuses =
                                connectWiseApiClient.GetBoardStatuses(connectWiseApiTicket.Board.Id);

                            // Stays null when no auto-close status name is configured;
                            // UpdateTicketStatus then receives null and decides the status itself.
                            int? connectWiseApiBoardStatusId = null;
                            // Check if the policy is configured to auto-close a specific status
                            if (!string.IsNullOrWhiteSpace(connectWisePolicySettings
                                    .TicketEmailSecurityAlertAutoCloseStatusName))
                            {
                                // Names are compared trimmed and case-insensitively, so a
                                // configured " Closed " matches a board status "closed"; if
                                // several statuses match, the first one returned is used.
                                var autoCloseBoardStatusInfo = connectWiseApiBoardStatuses.FirstOrDefault(x =>
                                    string.Equals(x.Name.Trim(),
                                        connectWisePolicySettings.TicketEmailSecurityAlertAutoCloseStatusName
                                            .Trim(),
                                        StringComparison.InvariantCultureIgnoreCase));
                                if (autoCloseBoardStatusInfo != null)
                                {
                                    connectWiseApiBoardStatusId = autoCloseBoardStatusInfo.Id;
                                }
                                else
                                {
                                    // When the configured name is not on the ticket's board, the
                                    // ticket is skipped with a warning rather than closed with a
                                    // default status, and no report item is added.
                                    _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                                                 $"'{connectWisePolicySettings.TicketEmailSecurityAlertAutoCloseStatusName}' " +
                                                                 $"at board '{connectWiseApiTicket.Board.Name}'.");
                                    continue;
                                }
                            }

                            // Update the ticket status to closed
                            // with additional note
                            if (!testMode)
                            {
                                // Order is status update, then saving the flag, then adding the
                                // note; if the note call throws, the ticket is already closed and
                                // flagged but the catch skips the report item.
                                connectWiseApiClient.UpdateTicketStatus(
                                    connectWiseEmailSecurityAlert.TicketId,
                                    connectWiseApiBoardStatusId);

                                connectWiseEmailSecurityAlert.IsTicketClosed = true;
                                _connectWiseController.Value.UpdateConnectWiseEmailSecurityAlert(connectWiseEmailSecurityAlert);

                                connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                                {
                                    TicketId = connectWiseEmailSecurityAlert.TicketId,
                                    Text = EmailSecurityAlertTicket_AutoClosedByCYNEDEX,
                                    MarkAsDiscussion = true
                                });
                            }

                            // Added in test mode as well, in which case it describes a close that
                            // did not take place.
                            connectWiseSyncTicketsInfoReportDataItems
                                .Add(new ConnectWiseSyncTicketsInfoReportDataItem
                                {
                                    Type = ConnectWiseSyncTicketsInfoReportDataItemType.EmailSecurityAlert,
                                    Action = ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose,
                                    TicketId = connectWiseApiTicket.Id,
                                    Summary = connectWiseApiTicket.Summary,
                                    InitialDescription = connectWiseApiTicket.InitialDescription,
                                    CompanyIdentifier = connectWiseApiTicket.CompanyIdentifier,
                                    BoardName = connectWiseApiTicket.Board?.Name,
                                    TypeName = connectWiseApiTicket.Type?.Name,
                                    SubTypeName = connectWiseApiTicket.SubType?.Name,
                                    PriorityName = connectWiseApiTicket.PriorityName,
                                    BudgetHours = connectWiseApiTicket.BudgetHours,
                                    ContactEmailAddress = connectWiseApiTicket.ContactEmailAddress
                                });
                        }
                    }
                    catch (Exception e)
                    {
                        // Logged as an error with the security alert id, not the ticket id.
                        _taskManager.WriteError(e, $"Error on auto-close email security alert with id:'{connectWiseEmailSecurityAlert.EmailSecurityAlertId}'.");
                    }
                }
            }
            catch (Exception e)
            {
                // Only failures outside the per-alert handler reach here; the finally block below
                // always logs the end of the pass.
                _taskManager.WriteError(e, $"Error on Auto-Close Email Security Alerts process.");
            }
            finally
            {
                _taskManager.Write($"End of auto-closing email security alerts.");
            }


            return connectWiseSyncTicketsInfoReportDataItems;
        }

        /// <summary>
        /// Reads the ticket for a record, turning a missing or forbidden ticket into a null return
        /// and rethrowing every other failure.
        /// </summary>
        private ConnectWiseApiTicket RunAutoCloseEmailSecurityAlertsGetTicket(
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseEmailSecurityAlert connectWiseEmailSecurityAlert)
        {
            try
            {
                // Any ApiException with a status other than 404 or 403, and any other exception
                // type, reaches the caller's per-alert catch.
                return connectWiseApiClient.GetTicket(
                    connectWiseEmailSecurityAlert.TicketId);
            }
            catch (ConnectWiseProxy.GeneratedProxy.ApiException apiException)
            {
                // Handle the case where the ticket no longer exists or access is forbidden
                // ConnectWise returns Forbidden(403) when the ticket has been deleted
                // We mark the ticket as closed in the database
                // so that we don't try again to auto-close it
                // and therefore avoid unnecessary API calls
                if (apiException.StatusCode == (int)HttpStatusCode.NotFound
                    || apiException.StatusCode == (int)HttpStatusCode.Forbidden
                    )
                {
                    // The parsed ConnectWise error is included so the log shows why the ticket
                    // could not be read.
                    _taskManager.Write($"Ticket with id:'{connectWiseEmailSecurityAlert.TicketId}' doesn't exist anymore or access is forbidden. " +
                                          $"The ticket will be marked as closed in the database. " +
                                          $"ConnectWise Exception: {ParseConnectWiseApiException(apiException)}");
                    connectWiseEmailSecurityAlert.IsTicketClosed = true;
                    _connectWiseController.Value.UpdateConnectWiseEmailSecurityAlert(connectWiseEmailSecurityAlert);

                    // The record has already been saved as closed at this point, which is why the
                    // caller only needs to skip on null.
                    return null;
                }

                // Just throw the ConnectWise api exception
                throw;
            }
        }

        #endregion

        #region Domains DKIM Signature Sync

        /// <summary>
        /// Runs the DKIM pass for one organization: creates tickets for newly found unsigned
        /// domains, then verifies the tracked tickets; the two result lists are merged into one
        /// report.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunDomainsDkimSignatureSyncForOrganization(int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start domains DKIM signature sync for organization id:{orgId}.");

            // Returned even when an exception is caught, holding whatever items were added before
            // the failure.
            var tasksInfo = new ConnectWiseSyncTicketsInfoReportData();
            try
            {
                // Get Tenant Domains
                var organizationDomains = GetOrganizationDomainsWithDkimSignatureNotConfigured(orgId);
                _taskManager.Write($"Domains DKIM signature not configured count:{organizationDomains?.Count()}.");

                // Get ConnectWise Domains DKIM Signature Tickets not match with Tenant Domains
                var connectWiseDomainsDkimSignature = _connectWiseController.Value.GetConnectWiseDomainsDkimSignature(
                    orgId,
                    organizationDomains.Select(x => x.DomainId), false);
                // Holds the domain ids that already have a tracked DKIM ticket record among the
                // unsigned domains found above.
                var connectWiseDomainsDkimSignatureIds = connectWiseDomainsDkimSignature.Select(x => x.DomainId).ToList();

                // Unsigned domains without a tracked record get a new ticket; for example,
                // unsigned {A, B, C} with a tracked record for B gives {A, C}.
                var domainsDkimSignatureToAdd = organizationDomains.Where(x => !connectWiseDomainsDkimSignatureIds.Contains(x.DomainId)).ToList();

                _taskManager.Write($"Domains DKIM Signature to Sync Count: {domainsDkimSignatureToAdd.Count}.");
                // Creation items are added to the report before the verification items.
                tasksInfo.Items.AddRange(RunDomainsDkimSignatureSyncAddingToConnectWise(orgId,
                    customerConnectWiseCompanyId,
                    connectWiseApiClient,
                    connectWisePolicySettings,
                    domainsDkimSignatureToAdd,
                    organizationAzureSecuritySettings,
                    inputData));

                // Verify for False Positive 
                var connectWiseDomainsDkimSignatureToVerify = connectWiseDomainsDkimSignature.Where(x => !domainsDkimSignatureToAdd.Exists(c => c.DomainId == x.DomainId)).ToList();
                // Because the add list already excludes every tracked domain id, this filter keeps
                // all tracked records returned above; in the example, the record for B is
                // verified.
                _taskManager.Write($"ConnectWise Domains DKIM Signature Tickets to Verify Count: {connectWiseDomainsDkimSignatureToVerify.Count}.");
                // The results of RunConnectWiseDomainsDkimSignatureTicketsVerify are appended
                // after the creation items.
                tasksInfo.Items.AddRange(RunConnectWiseDomainsDkimSignatureTicketsVerify(connectWiseApiClient,
                    connectWiseDomainsDkimSignatureToVerify));
            }
            catch (Exception e)
            {
                // Any failure in the steps above ends the pass for this organization; the items
                // already collected are kept.
                _taskManager.WriteError(e, $"Error on domains DKIM signature sync for organization id:{orgId}.");
            }
            finally
            {
                _taskManager.Write($"End domains DKIM signature sync for organization id:{orgId}.");
            }

            return tasksInfo;
        }

        /// <summary>
        /// Domains are filtered in three steps: names ending with ExcludeDomainsEndWith (compared
        /// case-insensitively) are dropped, then domains flagged with
        /// CwDisableTicketCreationDkimSignatureNotConfigured, then Exchange Online is asked about
        /// each remaining domain.
        /// </summary>
        private IEnumerable<OrganizationDomainName> GetOrganizationDomainsWithDkimSignatureNotConfigured(int orgId)
        {
            var domainsDkimSignatureNotConfigured = new List<OrganizationDomainName>();

            // Init organization domains
            var organizationDomains = _organizationController.Value.GetOrganizationO365Domains(orgId).Where(x =>
                !x.DomainName.EndsWith(ExcludeDomainsEndWith,
                    StringComparison.InvariantCultureIgnoreCase)).ToList();
            _taskManager.Write($"Domains Count:{organizationDomains.Count}.");

            // Domains whose ticket creation is disabled are dropped before the Exchange Online
            // calls, so they cost no lookups.
            organizationDomains = organizationDomains.Where(x => !x.CwDisableTicketCreationDkimSignatureNotConfigured).ToList();
            _taskManager.Write($"Domains Count after excluding disabled ticket creation {organizationDomains.Count}.");

            // Get DKIM Signature Status from Exchange Online for each domain
            foreach (var organizationDomain in organizationDomains)
            {
                // A failed lookup is logged as a warning and leaves the domain out of the result,
                // so no ticket is opened for it in this run.
                try
                {
                    var dkimSigningConfigEnabled =
                        _exchangeOnlineController.Value.GetDkimSigningConfigEnabled(orgId,
                            organizationDomain.DomainId, organizationDomain.DomainName);
                    // Only domains whose signing config reports not enabled are returned.
                    if (!dkimSigningConfigEnabled)
                    {
                        domainsDkimSignatureNotConfigured.Add(organizationDomain);
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning($"Error on get DKIM signature status for domain:'{organizationDomain.DomainName}'. " +
                                              $"DomainId:'{organizationDomain.DomainId}'. " +
                                              $"Exception:{e}.");
                }
            }

            return domainsDkimSignatureNotConfigured;
        }

        /// <summary>
        /// Opens one ConnectWise ticket per domain and records it; each domain has its own error
        /// handling, so one failure does not stop the others.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunDomainsDkimSignatureSyncAddingToConnectWise(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            IEnumerable<OrganizationDomainName> domainsDkimSignatureToAdd,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData
        )
        {
            // Null or empty input logs that nothing is pending and returns an empty sequence.
            if (domainsDkimSignatureToAdd == null || !domainsDkimSignatureToAdd.Any())
            {
                _taskManager.Write("All domains DKIM signature are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var connectWiseSyncTicketsInfoReportDataItems =
                new List<ConnectWiseSyncTicketsInfoReportDataItem>();
            _taskManager.Write($"Start adding '{domainsDkimSignatureToAdd.Count()}' domains DKIM signature to ConnectWise.");

            foreach (var domain in domainsDkimSignatureToAdd)
            {
                try
                {
                    // Board, type, subtype, priority and budget come from the
                    // TicketDomainRecordsDoesNotExist policy settings; the contact address is
                    // taken from the organization's Azure security settings.
                    var createTicketModel = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = BuildDomainDkimSignatureSummary(domain),
                        InitialDescription = BuildDomainDkimSignatureDescription(domain),
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistBoardName,
                        TypeName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistTypeName,
                        SubTypeName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistSubTypeName,
                        PriorityName = GetTicketDomainDkimSignaturePriorityName(connectWisePolicySettings),
                        BudgetHours = connectWisePolicySettings.TicketDomainRecordsDoesNotExistBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                    };

                    // The report item copies the create model; its TicketId is only filled in once
                    // a ticket has actually been created.
                    var connectWiseSyncTicketsInfoReportDataItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.DomainDkimSignature,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                        Summary = createTicketModel.Summary,
                        InitialDescription = createTicketModel.InitialDescription,
                        CompanyIdentifier = createTicketModel.CompanyIdentifier,
                        BoardName = createTicketModel.BoardName,
                        TypeName = createTicketModel.TypeName,
                        SubTypeName = createTicketModel.SubTypeName,
                        PriorityName = createTicketModel.PriorityName,
                        BudgetHours = createTicketModel.BudgetHours,
                        ContactEmailAddress = createTicketModel.ContactEmailAddress,
                    };

                    // In test mode no ticket, tracking record or search import is made, and the
                    // item is reported without a TicketId.
                    if (!inputData.TestMode)
                    {
                        // Order is create ticket, then save the tracking record, then import into
                        // Azure Search; if a later step throws, the ticket already exists but the
                        // catch skips the report item.
                        var ticketId = connectWiseApiClient.CreateTicket(createTicketModel);
                        connectWiseSyncTicketsInfoReportDataItem.TicketId = ticketId;

                        var connectWiseDomainDkimSignature = new ConnectWiseDomainDkimSignature
                        {
                            ItemId = orgId,
                            TicketId = ticketId,
                            DomainId = domain.DomainId,
                            IsTicketClosed = false,
                            CreatedDate = DateTime.Now
                        };

                        // The saved record ties the new ticket to the domain and organization with
                        // IsTicketClosed false, which is what excludes this domain from ticket
                        // creation in later runs.
                        _connectWiseController.Value.AddConnectWiseDomainDkimSignature(connectWiseDomainDkimSignature);
                        ImportTicketToAzureSearch(ticketId, inputData);
                    }

                    connectWiseSyncTicketsInfoReportDataItems.Add(connectWiseSyncTicketsInfoReportDataItem);
                }
                catch (Exception e)
                {
                    // Logged with the domain id; the loop continues with the next domain.
                    _taskManager.WriteError(e, $"Error on adding domain DKIM signature with id:'{domain.DomainId}'.");
                }
            }

            return connectWiseSyncTicketsInfoReportDataItems;
        }

        /// <summary>
        /// A null domain gives an empty string; otherwise, for example, contoso.com gives "Domain
        /// DKIM signature is not configured - contoso.com".
        /// </summary>
        private static string BuildDomainDkimSignatureSummary(OrganizationDomainName domain)
        {
            // Return empty summary if domain is null 
            if (domain == null)
            {
                return String.Empty;
            }

            return $"Domain DKIM signature is not configured - {domain.DomainName}";
        }
        
        /// <summary>
        /// Builds two lines, each ending with a newline: the domain name and a fixed "No" status.
        /// </summary>
        private static string BuildDomainDkimSignatureDescription(OrganizationDomainName domain)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Domain Name: {domain.DomainName}");
            sb.AppendLine("Domain DKIM Signature Status: No");
            return sb.ToString();
        }

        /// <summary>
        /// A configured priority that is null, empty or whitespace falls back to
        /// TicketIncidentPriorityHigh; for example, "  " yields the high incident priority.
        /// </summary>
        private static string GetTicketDomainDkimSignaturePriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            if (!String.IsNullOrWhiteSpace(connectWisePolicySettings.TicketDomainRecordsDoesNotExistPriorityName ))
            {
                return connectWisePolicySettings.TicketDomainRecordsDoesNotExistPriorityName;
            }
            
            return connectWisePolicySettings.TicketIncidentPriorityHigh;
        }
        #endregion
    }
}
