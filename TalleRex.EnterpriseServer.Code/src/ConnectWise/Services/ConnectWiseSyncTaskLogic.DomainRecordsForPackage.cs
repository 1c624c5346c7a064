/*
 * Syncs ConnectWise tickets for mail-related DNS records of a hosting package. It first collects
 * the package's eligible domains with their TXT records. Then, for missing DKIM, SPF and DMARC
 * records and for non-compliant DMARC records, it passes those domains to per-type routines that
 * raise new tickets or check tickets already tracked. The synchronous package-level methods block
 * on the async routines and gather their report items into one
 * ConnectWiseSyncTicketsInfoReportData. A tracked DKIM signature ticket that ConnectWise reports
 * as closed, missing or forbidden is marked closed in the stored record, so a later scheduler run
 * can raise a new one. Failures are caught and logged through _taskManager at each level, so
 * results already gathered are kept.
 */
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApiTicket = TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiTicket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Checks each tracked DKIM signature ticket against ConnectWise and persists
        /// IsTicketClosed for tickets found closed. A failure on one ticket is logged and the loop
        /// moves on to the next.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunConnectWiseDomainsDkimSignatureTicketsVerify(
            ConnectWiseApiClient connectWiseApiClient,
            IEnumerable<ConnectWiseDomainDkimSignature> connectWiseDomainsDkimSignatureTicketsToVerify)
        {
            // A null or empty input only logs and returns an empty sequence, so nothing is queried
            // at ConnectWise.
            if (connectWiseDomainsDkimSignatureTicketsToVerify == null || !connectWiseDomainsDkimSignatureTicketsToVerify.Any())
            {
                _taskManager.Write($"All domains DKIM signature tickets are already verified.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var infoReportDataItems = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start verifying '{connectWiseDomainsDkimSignatureTicketsToVerify.Count()}' " +
                $"domains DKIM signature tickets at ConnectWise.");

            foreach (var connectWiseDomainDkimSignature in connectWiseDomainsDkimSignatureTicketsToVerify)
            {
                // The try sits inside the loop so that an API error on one ticket does not abort
                // verification of the rest.
                try
                {
                    var ticket = RunConnectWiseDomainsDkimSignatureTicketsVerifyGetTicket(
                        connectWiseApiClient,
                        connectWiseDomainDkimSignature);

                    // A null ticket means the helper has already handled a 404 or 403 and
                    // persisted the record, so it is not updated again here.
                    if (ticket != null && ticket.IsClosed)
                    {
                        _taskManager.Write($"Ticket with id:'{connectWiseDomainDkimSignature.TicketId}' is closed. " +
                                           $"The new ticket will be raised on next run of scheduler for domain id: '{connectWiseDomainDkimSignature.DomainId}' if it will be still required.");

                        // The flag is set on the in-memory record before
                        // UpdateConnectWiseDomainDkimSignature, so the update writes the closed
                        // state.
                        connectWiseDomainDkimSignature.IsTicketClosed = true;
                        _connectWiseController.Value.UpdateConnectWiseDomainDkimSignature(connectWiseDomainDkimSignature);
                    }
                }
                catch (Exception ex)
                {
                    // Catches non-404/403 ApiExceptions rethrown by the helper, as well as any
                    // failure of the update call.
                    _taskManager.WriteError(ex, $"Error on verify domain DKIM signature ticket with id:'{connectWiseDomainDkimSignature.TicketId}'. " +
                        $"Domain Id:'{connectWiseDomainDkimSignature.DomainId}'.");
                }
            }

            return infoReportDataItems;
        }

        /// <summary>
        /// Fetches the ticket by its stored TicketId. If ConnectWise answers 404 or 403, it marks
        /// the record closed, persists it and returns null instead of throwing.
        /// </summary>
        private ApiTicket RunConnectWiseDomainsDkimSignatureTicketsVerifyGetTicket(
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseDomainDkimSignature connectWiseDomainDkimSignature)
        {
            try
            {
                return connectWiseApiClient.GetTicket(connectWiseDomainDkimSignature.TicketId);
            }
            catch (ApiException ex)
            {
                // Not found and forbidden are both treated as the ticket being gone, because the
                // task can no longer track it either way.
                if ((ex.StatusCode == 404) || (ex.StatusCode == 403))
                {
                    _taskManager.WriteWarning($"Ticket with id:'{connectWiseDomainDkimSignature.TicketId}' is doesn't exist anymore or access is forbidden. " +
                        $"The new ticket will be raised on next run of scheduler for domain id: '{connectWiseDomainDkimSignature.DomainId}' if it will be still required." +
                        $"ConnectWise Exception:{ParseConnectWiseApiException(ex)}");

                    // The record is persisted here rather than in the caller, because the caller
                    // only updates when it receives a non-null closed ticket.
                    connectWiseDomainDkimSignature.IsTicketClosed = true;
                    _connectWiseController.Value.UpdateConnectWiseDomainDkimSignature(connectWiseDomainDkimSignature);
                    return null;
                }
                else
                {
                    // Any other status code is rethrown unchanged and reaches the caller's
                    // per-ticket catch.
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the missing-record sync for DKIM, SPF and DMARC in that order, skipping each type
        /// whose Disable flag is set in inputData, and merges their report items.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunDomainsRecordsDoesNotExistSyncForPackage(
            int packageId,
            List<(DomainInfo Domain, DomainTxtRecords TxtRecords)> domains,
            ConnectWiseSyncTaskInputDataModel inputData,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            _taskManager.Write($"Start domains records does not exist sync for package id:{packageId}.");
            var infoReportData = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                if (!inputData.DisableSyncDomainsDkimRecordsDoesNotExist)
                {
                    _taskManager.Write($"Start sync of Domains DKIM Records Does not Exist.");
                    // Task.Run(...).Result blocks this synchronous method until the async per-type
                    // sync finishes. Exceptions from it arrive wrapped in an AggregateException.
                    infoReportData.Items.AddRange(Task.Run(async () =>
                        await RunDomainsRecordsDoesNotExistSyncForPackageAndType(packageId,
                        ConnectWiseDomainRecordsDoesNotExistType.DKIM,
                        domains,
                        customerConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        inputData)).Result);
                }

                // If an earlier type throws, control jumps to the catch, so the later types are
                // skipped while the items already added are returned.
                if (!inputData.DisableSyncDomainsSpfRecordsDoesNotExist)
                {
                    _taskManager.Write($"Start sync of Domains SPF Records Does not Exist.");
                    infoReportData.Items.AddRange(Task.Run(async () =>
                        await RunDomainsRecordsDoesNotExistSyncForPackageAndType(packageId,
                        ConnectWiseDomainRecordsDoesNotExistType.SPF,
                        domains,
                        customerConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        inputData)).Result);
                }

                if (!inputData.DisableSyncDomainsDmarcRecordsDoesNotExist)
                {
                    _taskManager.Write($"Start sync of Domains DMARC Records Does not Exist.");
                    infoReportData.Items.AddRange(Task.Run(async () =>
                        await RunDomainsRecordsDoesNotExistSyncForPackageAndType(packageId,
                        ConnectWiseDomainRecordsDoesNotExistType.DMARC,
                        domains,
                        customerConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        inputData)).Result);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the partially filled report is still returned below.
                _taskManager.WriteError(ex, $"Error on domains records does not exist sync for package id:{packageId}.");
            }
            finally
            {
                // The end line is logged whether or not a type failed.
                _taskManager.Write($"End domains records does not exist sync for package id:{packageId}.");
            }

            return infoReportData;
        }

        /// <summary>
        /// Runs the non-compliant DMARC sync once for the package against dmarcBaseline, blocking
        /// on the async call, and wraps its items in a report.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunDomainsWithNonCompliantDmarcRecordSyncForPackage(
            int packageId,
            List<(DomainInfo Domain, DomainTxtRecords TxtRecords)> domains,
            ConnectWiseSyncTaskInputDataModel inputData,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            string dmarcBaseline)
        {
            _taskManager.Write($"Start domains with Non-Compliant DMARC record sync for package id:{packageId}.");
            var infoReportData = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                _taskManager.Write($"Start sync of Domains with Non-Compliant DMARC record.");
                // The wait works the same way as in the missing-record method. A failure leaves
                // the report empty but still returns it.
                infoReportData.Items.AddRange(Task.Run(async () =>
                    await RunDomainsWithNonCompliantDmarcRecordSync(packageId,
                    domains,
                    customerConnectWiseCompanyId,
                    connectWiseApiClient,
                    connectWisePolicySettings,
                    inputData,
                    dmarcBaseline)).Result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on domains with Non-Compliant DMARC record sync for package id:{packageId}.");
            }
            finally
            {
                _taskManager.Write($"End domains records with Non-Compliant DMARC record sync for package id:{packageId}.");
            }

            return infoReportData;
        }


        /// <summary>
        /// Builds the list of domains the DNS-record syncs work on, pairing each kept domain with
        /// its TXT records.
        /// </summary>
        private List<(DomainInfo Domain, DomainTxtRecords TxtRecords)> GetPackageDomainsWithTxtRecordsInfo(
            int packageId)
        {

            var domainWithTxtRecordsInfoResult =
                new List<(DomainInfo Domain, DomainTxtRecords TxtRecords)>();

            // Instant aliases, domain pointers and domains with no DNS zone item (ZoneItemId of 0
            // or less) are dropped.
            var domains = _serverController.Value.GetDomains(packageId, false)
                .Where(x => !x.IsInstantAlias && !x.IsDomainPointer && x.ZoneItemId > 0).ToList();

            _taskManager.Write($"Domains Count:{domains.Count}.");

            // The suffix check ignores case. For example, a name ending in the upper-case form of
            // ExcludeDomainsEndWith is also excluded.
            domains = domains.Where(x =>
                !x.DomainName.EndsWith(ExcludeDomainsEndWith, StringComparison.InvariantCultureIgnoreCase)).ToList();

            _taskManager.Write($"Domains Count after excluding '{ExcludeDomainsEndWith}': {domains.Count}.");

            // A domain is kept if at least one of the four ticket types is still enabled for it.
            // Only domains with all four disabled are dropped.
            domains = domains.Where(x => !x.CwDisableTicketCreationDkimDnsMissing ||
                                         !x.CwDisableTicketCreationSpfDnsMissing ||
                                         !x.CwDisableTicketCreationDmarcDnsMissing ||
                                         !x.CwDisableTicketCreationDmarcRecordIsNonCompliant).ToList();

            _taskManager.Write($"Domains Count after excluding domains with every DNS record ticket type disabled {domains.Count}.");

            foreach (var domainInfo in domains)
            {
                try
                {
                    // TXT records are fetched one domain at a time. A null result leaves the
                    // domain out of the returned list.
                    var txtRecords = _serverController.Value.GetDomainTxtRecords(packageId,
                        domainInfo.DomainId, domainInfo.DomainName);
                    if (txtRecords != null)
                        domainWithTxtRecordsInfoResult.Add(new(domainInfo, txtRecords));
                }
                catch (Exception ex)
                {
                    // A failing lookup only produces a warning, and that domain is skipped for
                    // every record type in this run.
                    _taskManager.WriteWarning($"Exception on parsing TXT records for DomainId: {domainInfo.DomainId}, DomainName: {domainInfo.DomainName}. Exception: {ex}.");
                }
            }

            return domainWithTxtRecordsInfoResult;
        }

        /// <summary>
        /// For one record type, raises tickets for domains that lack that record and have no open
        /// tracked ticket, then verifies open tracked tickets for domains that still lack it.
        /// </summary>
        private async Task<List<ConnectWiseSyncTicketsInfoReportDataItem>> RunDomainsRecordsDoesNotExistSyncForPackageAndType(int packageId,
            ConnectWiseDomainRecordsDoesNotExistType type,
            List<(DomainInfo Domain, DomainTxtRecords TxtRecords)> domains,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {

            // Only records with open tickets are loaded. A domain whose earlier ticket was closed
            // therefore counts as untracked and gets a new ticket.
            const bool includeClosedTickets = false;
            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            try
            {
                var domainsRecordsDoesNotExist =
                    FilterDomainsWithTxtRecordsInfoByType(domains, type);

                var connectWiseDomainsRecordsDoesNotExist =
                    await _connectWiseController.Value.GetConnectWiseDomainsRecordsDoesNotExist(
                        packageId,
                        type,
                        includeClosedTickets);

                var connectWiseDomainsRecordsDoesNotExistIds =
                   connectWiseDomainsRecordsDoesNotExist.Select(x => x.DomainId).ToList();

                // The add list is the type-filtered domains minus those with an open tracked
                // record.
                var domainsRecordsDoesNotExistToAdd =
                    domainsRecordsDoesNotExist.Where(x => !connectWiseDomainsRecordsDoesNotExistIds.Contains(x.DomainInfo.DomainId)).ToList();

                _taskManager.Write($"Domains with dns records does not exist to Sync Count: {domainsRecordsDoesNotExistToAdd.Count}.");

                result.AddRange(
                    await RunDomainsRecordsDoesNotExistSyncAddingToConnectWise(
                        packageId,
                        type,
                        customerConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        domainsRecordsDoesNotExistToAdd,
                        inputData));

                var domainsRecordsDoesNotExistToAddIds =
                    domainsRecordsDoesNotExistToAdd.Select(x => x.DomainInfo.DomainId).ToHashSet();

                var domainsRecordsDoesNotExistIds =
                    domainsRecordsDoesNotExist.Select(x => x.DomainInfo.DomainId).ToHashSet();

                // Example: the filtered domains are {1,2,3} and the tracked open records are
                // {2,4}. The add list is {1,3} and only 2 is verified. Record 4 is left alone
                // because its domain is no longer in the filtered set.
                var connectWiseDomainsRecordsDoesNotExistToVerify =
                    connectWiseDomainsRecordsDoesNotExist.Where(x =>
                        (domainsRecordsDoesNotExistIds.Contains(x.DomainId)
                        && (!domainsRecordsDoesNotExistToAddIds.Contains(x.DomainId)))
                    ).ToList();

                // Verification runs after adding, and its items are appended after those from the
                // add step.
                result.AddRange(
                        await RunConnectWiseDomainsRecordsDoesNotExistTicketsVerify(
                            connectWiseApiClient,
                            connectWiseDomainsRecordsDoesNotExistToVerify)
                    );
            }
            catch (Exception ex)
            {
                // Any failure is logged with the type, and the items gathered before it are still
                // returned.
                _taskManager.WriteError(ex, $"Error on domains records does not exist sync for package id:{packageId} and type:{type}.");
            }

            return result;
        }

    }
}
