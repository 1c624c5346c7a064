/*
 * Opens ConnectWise tickets for a package's domains whose mail-authentication DNS records are
 * missing or do not resolve, or whose DMARC record does not meet a baseline. Domains are first
 * filtered using per-domain opt-out flags and record state or DMARC classification. Each remaining
 * domain gets a ticket through the API client, a tracking row through the controller, and an
 * import into Azure Search. The DMARC entry point creates tickets only for domains that have no
 * open tracking row, then sends the still-non-compliant tracked tickets on to verification. In
 * test mode, report items are built but nothing is written or sent.
 */
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Entry point of the DMARC compliance sync for one package. It returns one report item for
        /// each ticket created or verified, and it never throws: any failure is logged and whatever
        /// items were gathered so far are returned.
        /// </summary>
        private async Task<List<ConnectWiseSyncTicketsInfoReportDataItem>> RunDomainsWithNonCompliantDmarcRecordSync(
            int packageId,
            List<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> domains,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseSyncTaskInputDataModel inputData,
            string dmarcBaseline
            )
        {
            // Filled in two stages, creation first and verification second, so a failure in the
            // second stage still leaves the creation items in the result.
            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();
            try
            {
                // A domain counts as non-compliant when it has not opted out and its DMARC record
                // is classified as anything other than Compliant against the baseline.
                var domainsWithNonCompliantDmarcRecords = FilterDomainsWithNonCompliantDmarcRecords(domains, dmarcBaseline);

                // get all domains with non compliant dmarc record from connectwise that are not closed
                var connectWiseDomainsWithNonCompliantDmarcRecords = await _connectWiseController.Value.GetConnectWiseDomainNonCompliantDmarcRecords(packageId, false);
                // Domain ids that already have an open DMARC ticket row; these are excluded from
                // creation so one domain never gets a second open ticket.
                var connectWiseDomainsWithNonCompliantDmarcRecordsIds = connectWiseDomainsWithNonCompliantDmarcRecords.Select(x => x.DomainId).ToList();

                // get all domains with non compliant dmarc record that are not already in connectwise
                var domainsWithNonCompliantDmarcRecordsToAdd = domainsWithNonCompliantDmarcRecords.Where(x => !connectWiseDomainsWithNonCompliantDmarcRecordsIds.Contains(x.DomainInfo.DomainId)).ToList();
                // This count is taken after tracked domains are removed, so it is only the number
                // of new tickets that will be attempted.
                _taskManager.Write($"Domains with Non-Compliant DMARC records to Sync Count: {domainsWithNonCompliantDmarcRecordsToAdd.Count}.");
                // Creation runs before the verify set is built, so the ids of domains handled here
                // can be excluded from verification below.
                result.AddRange(await RunDomainsWithNonCompliantDmarcRecordsSyncAddingToConnectWise(packageId, customerConnectWiseCompanyId, connectWiseApiClient, connectWisePolicySettings, domainsWithNonCompliantDmarcRecordsToAdd, inputData));

                // dont create additional tickets for domains that we create just now, we are only handling in this logic domains that are in connectwise already
                var domainsWithNonCompliantDmarcRecordsToAddIds = domainsWithNonCompliantDmarcRecordsToAdd.Select(x => x.DomainInfo.DomainId).ToHashSet();

                // Worked example: domains A and B are non-compliant now and open rows exist for B
                // and C. A is created above, B is verified, and C is left out because its domain
                // is no longer non-compliant.
                var domainsRecordsDoesNotExistIds = domainsWithNonCompliantDmarcRecords.Select(x => x.DomainInfo.DomainId).ToHashSet();
                var connectWiseDomainsWithNonCompliantDmarcRecordsToVerify = connectWiseDomainsWithNonCompliantDmarcRecords
                    .Where(x => domainsRecordsDoesNotExistIds.Contains(x.DomainId) && !domainsWithNonCompliantDmarcRecordsToAddIds.Contains(x.DomainId)).ToList();

                // Only tracked tickets whose domains are still non-compliant are passed on, and
                // the report items from that call are appended after the creation items.
                result.AddRange(await RunConnectWiseDomainsWithNonCompliantDmarcRecordTicketsVerify(
                    connectWiseApiClient,
                    connectWiseDomainsWithNonCompliantDmarcRecordsToVerify));
            }
            catch (Exception ex)
            {
                // A throw at any point, including a controller lookup, ends the whole DMARC pass
                // for this package, but the error is logged instead of passed up to the caller.
                _taskManager.WriteError(ex, $"Error on domains with Non-Compliant DMARC record for package id:{packageId}.");
            }
            // Can be empty when nothing needed a ticket or when the first controller call failed.
            return result;
        }

        /// <summary>
        /// Picks the domains that need a missing-record ticket for one record type. Each type reads
        /// its own opt-out flag and its own state field, so a domain can get a DKIM ticket without
        /// an SPF ticket.
        /// </summary>
        private List<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> FilterDomainsWithTxtRecordsInfoByType(List<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> domains, ConnectWiseDomainRecordsDoesNotExistType type)
        {
            // Only DKIM, SPF and DMARC are handled; any other enum value reaches the
            // NotImplementedException at the end.
            if (type == ConnectWiseDomainRecordsDoesNotExistType.DKIM)
            {
                return domains.Where(d => !d.DomainInfo.CwDisableTicketCreationDkimDnsMissing && NeedsTicket(d.TxtRecordsInfo.DkimState)).ToList();
            }
            if (type == ConnectWiseDomainRecordsDoesNotExistType.SPF)
            {
                return domains.Where(d => !d.DomainInfo.CwDisableTicketCreationSpfDnsMissing && NeedsTicket(d.TxtRecordsInfo.SpfState)).ToList();
            }
            if (type == ConnectWiseDomainRecordsDoesNotExistType.DMARC)
            {
                return domains.Where(d => !d.DomainInfo.CwDisableTicketCreationDmarcDnsMissing && NeedsTicket(d.TxtRecordsInfo.DmarcState)).ToList();
            }
            throw new NotImplementedException($"FilterDomainsWithTxtRecordsInfoByType not implemented for domain record type: {type}.");
        }

        /// <summary>
        /// Only Missing and PublishedNotResolving need a ticket; every other state returns false,
        /// so domains with resolving records are skipped.
        /// </summary>
        internal static bool NeedsTicket(MailAuthRecordState state)
        {
            return state == MailAuthRecordState.Missing || state == MailAuthRecordState.PublishedNotResolving;
        }

        /// <summary>
        /// Gives the record state used to choose the ticket wording. A null records object, or a
        /// type with no mapping, counts as Missing, so the "does not exist" text is used.
        /// </summary>
        private static MailAuthRecordState StateOf(DomainTxtRecords? records, ConnectWiseDomainRecordsDoesNotExistType type)
        {
            if (records == null)
            {
                return MailAuthRecordState.Missing;
            }
            return type switch
            {
                ConnectWiseDomainRecordsDoesNotExistType.DKIM => records.DkimState,
                ConnectWiseDomainRecordsDoesNotExistType.SPF => records.SpfState,
                ConnectWiseDomainRecordsDoesNotExistType.DMARC => records.DmarcState,
                _ => MailAuthRecordState.Missing,
            };
        }

        /// <summary>
        /// Unlike the missing-record filter, this one looks at DMARC content, not presence.
        /// Classification is delegated to the shared report logic, so tickets and reports use the
        /// same rule, and any result other than Compliant is kept.
        /// </summary>
        private List<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> FilterDomainsWithNonCompliantDmarcRecords(List<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> domains, string dmarcBaseline)
        {
            return domains.Where(d =>
                !d.DomainInfo.CwDisableTicketCreationDmarcRecordIsNonCompliant &&
                DomainsReport.UnprotectedDomainsReportLogic.ClassifyDmarc(d.TxtRecordsInfo.DmarcRecords, dmarcBaseline) != DomainDmarcRecordPolicyCompliance.Compliant).ToList();
        }

        /// <summary>
        /// Opens one missing-record ticket for each given domain and type. The summary and
        /// description are worded from the record state, and the board fields come from the policy
        /// settings.
        /// </summary>
        private async Task<IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem>> RunDomainsRecordsDoesNotExistSyncAddingToConnectWise(
            int packageId,
            ConnectWiseDomainRecordsDoesNotExistType type,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            IEnumerable<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> domainsRecordsDoesNotExistToAdd,
            ConnectWiseSyncTaskInputDataModel inputData
            )
        {
            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            // A null or empty input returns an empty sequence right away and creates nothing, only
            // logging that there is nothing to sync.
            if (domainsRecordsDoesNotExistToAdd == null || !domainsRecordsDoesNotExistToAdd.Any())
            {
                _taskManager.Write($"All domains records does not exist are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            // Count() runs over the sequence again, so a lazily evaluated input is enumerated once
            // more before the loop.
            _taskManager.Write($"Start adding '{domainsRecordsDoesNotExistToAdd.Count()}' domains records does not exist to ConnectWise.");

            // Each domain has its own try block, so one failed ticket is logged and skipped while
            // the rest still go ahead; a failed domain adds no report item.
            foreach (var domainsRecordsDoesNotExist in domainsRecordsDoesNotExistToAdd)
            {
                try
                {
                    // Summary and description take the same state, so a record that is published
                    // but not resolving is worded that way in both.
                    var summary = BuildDomainRecordsDoesNotExistSummary(domainsRecordsDoesNotExist.DomainInfo, type, StateOf(domainsRecordsDoesNotExist.TxtRecordsInfo, type));
                    var initialDescription = BuildDomainRecordsDoesNotExistDescription(domainsRecordsDoesNotExist.DomainInfo, type, StateOf(domainsRecordsDoesNotExist.TxtRecordsInfo, type));

                    // Board, type, subtype and budget hours are read directly from the policy;
                    // priority falls back to the high incident priority when none is configured.
                    var createTicketData = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = summary,
                        InitialDescription = initialDescription,
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistBoardName,
                        TypeName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistTypeName,
                        SubTypeName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistSubTypeName,
                        PriorityName = GetTicketDomainRecordsDoesNotExistPriorityName(connectWisePolicySettings),
                        BudgetHours = connectWisePolicySettings.TicketDomainRecordsDoesNotExistBudgetHours,
                    };
                    // The report item copies the ticket fields so the report shows exactly what
                    // was, or in test mode would have been, sent.
                    var reportItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = GetConnectWiseDomainTicketsReportItemType(type),
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                        Summary = createTicketData.Summary,
                        InitialDescription = createTicketData.InitialDescription,
                        CompanyIdentifier = createTicketData.CompanyIdentifier,
                        BoardName = createTicketData.BoardName,
                        TypeName = createTicketData.TypeName,
                        SubTypeName = createTicketData.SubTypeName,
                        PriorityName = createTicketData.PriorityName,
                        BudgetHours = createTicketData.BudgetHours,
                        ContactEmailAddress = createTicketData.ContactEmailAddress,
                    };
                    // In test mode the API call, tracking row and search import are all skipped,
                    // but the report item is still added, with no ticket id.
                    if (!inputData.TestMode)
                    {
                        // call the api
                        var ticketId = connectWiseApiClient.CreateTicket(createTicketData);
                        // Set only after CreateTicket returns, so an exception from the API leaves
                        // the item out of the result entirely.
                        reportItem.TicketId = ticketId;
                        // IsTicketClosed false records the new ticket as open. The row has the
                        // type, so each record kind of a domain is tracked separately.
                        var domainRecordsDoesNotExistToAdd = new ConnectWiseDomainRecordsDoesNotExist
                        {
                            PackageId = packageId,
                            Type = type,
                            TicketId = ticketId,
                            DomainId = domainsRecordsDoesNotExist.DomainInfo.DomainId,
                            IsTicketClosed = false,
                            CreatedDate = DateTime.Now
                        };
                        // The ticket is created before this row is stored; if storing throws, the
                        // ticket still exists in ConnectWise, but the catch below drops the report
                        // item.
                        await _connectWiseController.Value.AddConnectWiseDomainRecordsDoesNotExist(domainRecordsDoesNotExistToAdd);
                        // The search import runs only after the tracking row has been stored
                        // without an exception.
                        ImportTicketToAzureSearch(ticketId: ticketId, inputData: inputData);
                    }
                    result.Add(reportItem);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on adding domain records does not exist with id:'{domainsRecordsDoesNotExist.DomainInfo.DomainId}'.");
                }
            }
            return result;
        }

        /// <summary>
        /// DMARC counterpart of the missing-record creator, with the same skip, per-domain error
        /// handling and test-mode rules. It uses fixed non-compliance wording but the same board,
        /// type, subtype, priority and budget settings as missing-record tickets.
        /// </summary>
        private async Task<IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem>> RunDomainsWithNonCompliantDmarcRecordsSyncAddingToConnectWise(
            int packageId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            IEnumerable<(DomainInfo DomainInfo, DomainTxtRecords TxtRecordsInfo)> domainsRecordsDoesNotExistToAdd,
            ConnectWiseSyncTaskInputDataModel inputData
            )
        {
            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            if (domainsRecordsDoesNotExistToAdd == null || !domainsRecordsDoesNotExistToAdd.Any())
            {
                _taskManager.Write($"All domains records does not exist are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            _taskManager.Write($"Start adding '{domainsRecordsDoesNotExistToAdd.Count()}' domains records does not exist to ConnectWise.");

            foreach (var domainsRecordsDoesNotExist in domainsRecordsDoesNotExistToAdd)
            {
                try
                {
                    // The description is two lines: the domain name, then a fixed non-compliance
                    // sentence.
                    var sb = new global::System.Text.StringBuilder();
                    sb.AppendLine($"Domain Name: {domainsRecordsDoesNotExist.DomainInfo.DomainName}");
                    sb.AppendLine($"Domain has Non-Compliant DMARC record");

                    var createTicketData = new ConnectWiseApiCreateTicketModel()
                    {
                        Summary = "Domain " + domainsRecordsDoesNotExist.DomainInfo.DomainName + " has Non-Compliant DMARC record",
                        InitialDescription = sb.ToString(),
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistBoardName,
                        TypeName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistTypeName,
                        SubTypeName = connectWisePolicySettings.TicketDomainRecordsDoesNotExistSubTypeName,
                        PriorityName = GetTicketDomainRecordsDoesNotExistPriorityName(connectWisePolicySettings),
                        BudgetHours = connectWisePolicySettings.TicketDomainRecordsDoesNotExistBudgetHours
                    };

                    // The fixed DomainDmarcRecordNonCompliant report type is used here instead of
                    // the per-record-type mapping used by the missing-record creator.
                    var reportItem = new ConnectWiseSyncTicketsInfoReportDataItem()
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.DomainDmarcRecordNonCompliant,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                        Summary = createTicketData.Summary,
                        InitialDescription = createTicketData.InitialDescription,
                        CompanyIdentifier = createTicketData.CompanyIdentifier,
                        BoardName = createTicketData.BoardName,
                        TypeName = createTicketData.TypeName,
                        SubTypeName = createTicketData.SubTypeName,
                        PriorityName = createTicketData.PriorityName,
                        BudgetHours = createTicketData.BudgetHours,
                        ContactEmailAddress = createTicketData.ContactEmailAddress,
                    };

                    // Test mode produces the report item only: no ticket, no tracking row and no
                    // search import.
                    if (!inputData.TestMode)
                    {
                        // call the api
                        var ticketId = connectWiseApiClient.CreateTicket(createTicketData);
                        reportItem.TicketId = ticketId;

                        var domainNonCompliantDmarcRecordToAdd = new ConnectWiseDomainNonCompliantDmarcRecord
                        {
                            PackageId = packageId,
                            TicketId = ticketId,
                            DomainId = domainsRecordsDoesNotExist.DomainInfo.DomainId,
                            IsTicketClosed = false,
                            CreatedDate = DateTime.Now
                        };

                        // The non-compliance row is written to a different store than the
                        // missing-record rows, and its open flag starts as false.
                        await _connectWiseController.Value.AddConnectWiseDomaineDomainNonCompliantDmarcRecord(domainNonCompliantDmarcRecordToAdd);
                        ImportTicketToAzureSearch(ticketId: ticketId, inputData: inputData);
                    }
                    // Added after the optional live steps, so a failure in any of them loses this
                    // domain's item.
                    result.Add(reportItem);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on adding domain records does not exist with id:'{domainsRecordsDoesNotExist.DomainInfo.DomainId}'.");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the ticket title from the type's description text and the domain name. A null
        /// domain gives an empty string, and only PublishedNotResolving uses the "does not resolve"
        /// wording; every other state reads "does not exist".
        /// </summary>
        private static string BuildDomainRecordsDoesNotExistSummary(
            DomainInfo domain,
            ConnectWiseDomainRecordsDoesNotExistType type,
            MailAuthRecordState state)
        {
            if (domain == null)
            {
                return string.Empty;
            }
            if (state == MailAuthRecordState.PublishedNotResolving)
            {
                return "Domain " + type.GetDescription() + " DNS does not resolve - " + domain.DomainName;
            }
            return "Domain " + type.GetDescription() + " DNS does not exist - " + domain.DomainName;
        }

        /// <summary>
        /// Two-line ticket body: the domain name, then a sentence chosen by state. The
        /// not-resolving text points the reader to the zone delegation and record name, while the
        /// missing text says the record is neither stored nor resolvable.
        /// </summary>
        private static string BuildDomainRecordsDoesNotExistDescription(
            DomainInfo domain,
            ConnectWiseDomainRecordsDoesNotExistType type,
            MailAuthRecordState state)
        {
            var sb = new global::System.Text.StringBuilder();
            sb.AppendLine($"Domain Name: {domain.DomainName}");
            sb.AppendLine(state == MailAuthRecordState.PublishedNotResolving
                ? "Domain " + type.GetDescription() + " DNS is published in our records but does not resolve on the internet (checked through the external DNS resolvers in the Domain Policy). Check the zone delegation and the record name."
                : "Domain " + type.GetDescription() + " DNS does not exist: it is not in our records and does not resolve on the internet.");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the configured missing-record priority when it contains any non-whitespace text;
        /// otherwise it falls back to the high incident priority. For example, an empty or
        /// whitespace-only setting gives TicketIncidentPriorityHigh.
        /// </summary>
        private static string GetTicketDomainRecordsDoesNotExistPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketDomainRecordsDoesNotExistPriorityName))
            {
                return connectWisePolicySettings.TicketDomainRecordsDoesNotExistPriorityName;
            }
            return connectWisePolicySettings.TicketIncidentPriorityHigh;
        }
    }
}
