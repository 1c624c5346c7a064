/*
 * Processes oversized-mailbox tickets in ConnectWise for one run of an overused-mailbox report.
 * Each customer's matched mailboxes either get a ticket auto-closed, a ticket created, or an
 * existing ticket handled again. The database ticket rows are loaded once and shared by every
 * customer's callback, which can mark them closed and writes the whole list back after each
 * customer. ConnectWise ticket ids from all customers are gathered into one list, and the orphan
 * cleanup at the end runs against that list.
 */
using System.Net.Mail;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
{
    /// <summary>
    /// Takes the report rows for all customers. The two thresholds and skipAfterHours are passed
    /// unchanged to the create and recreate helpers, and the flag only decides whether new tickets
    /// may be created.
    /// </summary>
    public async Task RunSyncOverusedMailboxes(List<MailboxesSpaceReportItemExcelModel> allOverusageMailboxes, UserInfo user, bool enableCreatingConnectwiseTickets, decimal usageThreshold, decimal autoCloseThreshold, bool skipAfterHours)
    {
        // An empty report ends the run before any logging, settings check or ConnectWise call, so
        // orphan cleanup is skipped as well.
        if (!allOverusageMailboxes.Any())
        {
            return;
        }

        _taskManager.Write("Process Overusage Mailboxes Tickets");

        // Only logged: the run goes on with the flag false, so ignored, deleted and missed
        // mailboxes still reach the auto-close and sync steps.
        if (!enableCreatingConnectwiseTickets)
        {
            _taskManager.Write("Creating Connectwise tickets disabled");
        }

        // Invalid settings stop the whole run before any customer is touched or any ticket row is
        // saved.
        var (connectWiseSettingsValid, connectWiseSettings) = VerifyConnectWiseSettings();
        if (!connectWiseSettingsValid)
        {
            return;
        }

        var connectWiseApiClient = new ConnectWiseApiClient(connectWiseSettings.ApiUrl, connectWiseSettings.CompanyId, connectWiseSettings.PublicKey, connectWiseSettings.PrivateKey, connectWiseSettings.ClientId, _userController);

        // Ids of ConnectWise tickets found for ALL customers in this run.
        // Orphan cleanup is done once at the end against all of them,
        // because a ticket might belong to another customer in the same run
        var existingCwTicketIdsForAllCustomers = new List<int>();

        // Loaded once for all customers. Helpers and the sync step below change entries in this
        // same list, and later customers see those changes.
        var dbCwOversizedMailboxTickets = await _connectWiseController.Value.GetOversizedMailboxeTickets();

        // A customer whose callback throws is logged by the outer catch, and the exception does
        // not leave the callback.
        await RunCwIntegrationForCustomers(user.UserId, -1, async (customer) =>
        {
            try
            {
                // Skip customers without ConnectWiseCompanyId
                if (string.IsNullOrWhiteSpace(customer.ConnectWiseCompanyId))
                {
                    // The customer's ticket ids are never added to the shared id list, so its
                    // tickets play no part in the final orphan cleanup.
                    _taskManager.WriteWarning("ConnectWiseCompanyId is not set for customer " + customer.UserName + ". Skip tickets processing.");
                    return;
                }

                // Fetches this customer's ConnectWise tickets whose summary matches the pattern.
                // Only these tickets can be found as existing, auto-closed as missed or synced
                // below.
                var cwOverusageMailboxTickets = await connectWiseApiClient.GetOverusageMailboxesTickets(customer.ConnectWiseCompanyId, "Oversized Mailbox %");

                // Collected before mailboxes are processed, so a failure later in this customer
                // still leaves its ids in the cleanup list.
                existingCwTicketIdsForAllCustomers.AddRange(cwOverusageMailboxTickets.Select(x => x.Id));

                //Select Customer Organizations
                var customerOrganizations = _organizationController.Value.GetAllOrganizationsByUserId(customer.UserId).OrderBy(x => x.IsDefault).ToArray();

                _taskManager.Write($"Customer {customer.UserName} Organizations Count: {customerOrganizations.Count()}. Organizations: {string.Join(",", customerOrganizations.Select(x => x.Name))}");

                // Inner join on org id: report rows from other customers' organizations drop out,
                // and an org with no oversized mailbox gets no pair.
                var customerOrganizationMailboxes = allOverusageMailboxes.Join(customerOrganizations, om => om.OrgItemId, o => o.Id, (om, o) => new
                {
                    organizationMailbox = om,
                    organization = o
                }).ToList();

                // Distinct compares the anonymous type by value, so an org shared by several
                // mailboxes appears once and its settings are read once.
                var organizationsDistinct = customerOrganizationMailboxes.Select(cl => new
                {
                    orgId = cl.organization.Id,
                    orgName = cl.organization.Name
                })
                .Distinct().ToList();

                var organizationsWithSettings = new List<(int orgId, string orgName, OrganizationGeneralSettings generalSettings)>();
                foreach (var organization in organizationsDistinct)
                {
                    var organizationGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(organization.orgId);
                    if (organizationGeneralSettings == null)
                    {
                        _taskManager.Write($"General settings is empty for customer '{customer.UserName}', orgId='{organization.orgId}', orgName='{organization.orgName}'");
                        // Missing settings are replaced by a default object, so every entry added
                        // below has non-null settings.
                        organizationGeneralSettings = new OrganizationGeneralSettings();
                    }

                    organizationsWithSettings.Add((organization.orgId, organization.orgName, organizationGeneralSettings));
                    if (organizationGeneralSettings.DisableAutoCreationForOversizedMailbox)
                    {
                        _taskManager.Write($"Disable Auto-Creation For Oversized Mailbox setting is turn off for customer '{customer.UserName}', orgId='{organization.orgId}', orgName='{organization.orgName}'");
                    }
                }

                // Each mailbox has its own try/catch, so one failing mailbox is logged and the
                // rest still run.
                foreach (var omOrg in customerOrganizationMailboxes)
                {
                    try
                    {
                        var item = omOrg.organizationMailbox;

                        // A database row belongs to a mailbox only when org item id, Exchange
                        // account id and the O365 flag all match. It is sorted by ticket id so
                        // that "last" means highest id.
                        var dbTicketsByMailbox = dbCwOversizedMailboxTickets
                        .Where(x => x.ItemId == item.OrgItemId
                        && x.ExchangeAccountId == item.ExchangeAccountId
                        && x.IsO365Account == item.IsO365Account)
                        .OrderBy(x => x.TicketId)
                        .ToList();

                        int? dbExistingTicketId = null;

                        // If there are several tickets for the mailbox, use the newest one which is not closed
                        if (dbTicketsByMailbox.Count() > 1)
                        {
                            // Example: rows 10 (closed), 15 (open), 20 (closed) give 15. If all
                            // are closed the result is null, and the mailbox takes the create
                            // path.
                            dbExistingTicketId = dbTicketsByMailbox.LastOrDefault(x => x.IsTicketClosed == false)?.TicketId;
                        }
                        else
                        {
                            // With exactly one row its ticket id is used even if that row is
                            // marked closed. With none the id is null.
                            dbExistingTicketId = dbTicketsByMailbox.FirstOrDefault()?.TicketId;
                        }

                        // Null when no database id was chosen or when ConnectWise did not return
                        // that id for this customer. Either way the mailbox is treated as having
                        // no existing ticket.
                        var cwExistingTicket = cwOverusageMailboxTickets.FirstOrDefault(x => x.Id == dbExistingTicketId);

                        // Deleted users are checked first, before any org or mailbox setting, and
                        // are never given a new ticket.
                        if (item.AccountType == ExchangeAccountType.DeletedUser)
                        {
                            AutoCloseTicket($"User '{item.PrimaryEmailAddress}' was deleted", connectWiseSettings, connectWiseApiClient, cwExistingTicket, item, dbCwOversizedMailboxTickets);
                            continue;
                        }

                        // Every mailbox here came from the join with an org in
                        // organizationsWithSettings, so this lookup finds an entry.
                        var omOrgGeneralSettings = organizationsWithSettings.Find(x => x.orgId == item.OrgItemId).generalSettings;

                        // Check if org (Service Provider Organization) has "Ignore Oversized Mailbox" checkbox checked
                        // If yes then this mailbox will be skipped immediately
                        if (omOrgGeneralSettings?.IgnoreOversizedMailbox == true)
                        {
                            _taskManager.Write($"Ignore Oversized Mailbox on Org level. orgId={omOrg.organization.Id}, orgName={omOrg.organization.Name}");
                            AutoCloseTicket($"'Ignore Oversized Mailbox' setting is enabled for organization (orgId={omOrg.organization.Id}, orgName={omOrg.organization.Name})", connectWiseSettings, connectWiseApiClient, cwExistingTicket, item, dbCwOversizedMailboxTickets);
                            continue;
                        }

                        // Check if mailbox has "Ignore Oversized Mailbox Condition" checkbox checked
                        // If yes then this mailbox will be skipped immediately
                        if (item.IgnoreOversizedMailboxCondition)
                        {
                            _taskManager.Write($"Ignore Oversized Mailbox Condition. mailbox={item.PrimaryEmailAddress}, orgId={omOrg.organization.Id}, orgName={omOrg.organization.Name}");
                            AutoCloseTicket($"'Ignore Oversized Mailbox Condition' setting is enabled for mailbox (" + item.PrimaryEmailAddress + ")", connectWiseSettings, connectWiseApiClient, cwExistingTicket, item, dbCwOversizedMailboxTickets);
                            continue;
                        }

                        // Effective flag: false if the run flag is false. Otherwise it is the
                        // inverse of the org's disable setting. Example: run true, org disable
                        // true gives false.
                        var createMailboxTicketEnabled = enableCreatingConnectwiseTickets;

                        // Even user enabled creating tickets, we need to check also organization settings "Disable Auto-Creation For Oversized Mailbox"
                        if (enableCreatingConnectwiseTickets && omOrgGeneralSettings != null)
                        {
                            createMailboxTicketEnabled = !omOrgGeneralSettings.DisableAutoCreationForOversizedMailbox;
                        }

                        // The effective flag and the shared id list are passed on. Whether a
                        // ticket is then actually created is decided inside CreateTicket.
                        if (cwExistingTicket == null)
                        {
                            _taskManager.Write($"Existing ticket is not found for orgName='{item.OrganizationName}' and primaryEmailAddress='{item.PrimaryEmailAddress}'");
                            CreateTicket(connectWiseSettings, connectWiseApiClient, customer.ConnectWiseCompanyId, item, createMailboxTicketEnabled, usageThreshold, dbCwOversizedMailboxTickets, existingCwTicketIdsForAllCustomers, skipAfterHours);
                        }
                        else
                        {
                            _taskManager.Write($"Found existing ticket #{cwExistingTicket.Id} for orgName='{item.OrganizationName}' and primaryEmailAddress='{item.PrimaryEmailAddress}'");
                            // Receives both thresholds, so the auto-close threshold is applied
                            // only to mailboxes that already have a ConnectWise ticket.
                            RecreateOrAutoCloseExistingTicket(connectWiseSettings, connectWiseApiClient, customer.ConnectWiseCompanyId, cwExistingTicket, item, dbCwOversizedMailboxTickets, existingCwTicketIdsForAllCustomers, createMailboxTicketEnabled, usageThreshold, autoCloseThreshold, skipAfterHours);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the mailbox's address, and the loop moves on to the next mailbox.
                        _taskManager.WriteError(ex, $"Error during process mailbox '{omOrg.organizationMailbox.PrimaryEmailAddress}'");
                    }
                }

                // Check if all mailbox tickets were processed. If not we should close them
                var customerOrganizationMailboxesToCheck = customerOrganizationMailboxes.Where(x => x.organizationMailbox.AccountType != ExchangeAccountType.DeletedUser).ToList();
                // Deleted-user mailboxes are left out of the list above. The join below is lazy
                // and is enumerated twice, once for missed tickets and once for the sync. It keeps
                // only ticket pairs whose database row's org matches an org of a remaining
                // mailbox.
                if (connectWiseSettings.TicketMailboxesSpaceReportAutoCloseEnabled)
                {
                    // Check if mailbox ticket belongs to this customer
                    var cwOverusageMailboxTicketsWithDbEntity = cwOverusageMailboxTickets.Join(dbCwOversizedMailboxTickets, cwt => cwt.Id, db => db.TicketId, (cwt, db) => new
                    {
                        Ticket = cwt,
                        DbEntity = db
                    })
                    .Where(x => customerOrganizationMailboxesToCheck.Any(om => om.organizationMailbox.OrgItemId == x.DbEntity.ItemId));

                    // All of Mailbox ticket related DbEntity's have ItemId and ExchangeAccountId
                    var missedTickets = cwOverusageMailboxTicketsWithDbEntity
                    .Where(x => x.DbEntity.ItemId.HasValue && x.DbEntity.ExchangeAccountId.HasValue)
                    .ToList()
                    // Select all tickets which DON'T match any of mailboxes processed
                    .GroupJoin(customerOrganizationMailboxesToCheck.Select(x => x.organizationMailbox).ToList(),
                    t => new
                    {
                        ItemId = t.DbEntity.ItemId.Value,
                        ExchangeAccountId = t.DbEntity.ExchangeAccountId.Value
                    },
                    om => new
                    {
                        ItemId = om.OrgItemId,
                        om.ExchangeAccountId
                    },
                    (t, tmp) => new
                    {
                        t,
                        tmp
                    })
                    .SelectMany(a => a.tmp.DefaultIfEmpty(), (a, x) => new
                    {
                        a,
                        x
                    })
                    .Where(a => a.x == null)
                    .Select(x => x.a.t)
                    .ToList();

                    // Missed tickets come from a left anti-join. A ticket stays only when its
                    // row's (item id, Exchange account id) pair matches none of the remaining
                    // mailboxes. Example: a ticket for item 7 and account 42, while org 7 lists
                    // only accounts 40 and 41, is missed. The warning is written even when the
                    // list is empty.
                    _taskManager.WriteWarning("Auto-close tickets for missed mailboxes. ticketIds=" + String.Join(",", missedTickets.Select(x => x.Ticket.Id)));
                    foreach (var missedTicket in missedTickets)
                    {
                        // Passes the shared database list as well, the same as the other
                        // auto-close calls.
                        AutoCloseTicketMissedMailbox(connectWiseSettings, connectWiseApiClient, missedTicket.Ticket, dbCwOversizedMailboxTickets);
                    }

                    // Update all ticket models to match CW state
                    foreach (var cwTicketWithDb in cwOverusageMailboxTicketsWithDbEntity)
                    {
                        // CheckIfClosed is evaluated first, so it runs for every ticket pair. The
                        // database row is updated only when it is not yet marked closed.
                        if (CheckIfClosed(connectWiseSettings, connectWiseApiClient, cwTicketWithDb.Ticket) && !cwTicketWithDb.DbEntity.IsTicketClosed)
                        {
                            // Only ever sets a row to closed here, never back to open, and the
                            // resolved date is taken from the ConnectWise ticket.
                            cwTicketWithDb.DbEntity.IsTicketClosed = true;
                            cwTicketWithDb.DbEntity.ResolvedDate = GetCwTicketResolvedDate(cwTicketWithDb.Ticket);
                        }
                    }
                }

                // Save updates
                if (dbCwOversizedMailboxTickets.Any())
                {
                    // Saves the whole shared list, including rows for earlier customers, after
                    // every customer that reaches this point.
                    await _connectWiseController.Value.UpdateOversizedMailboxes(dbCwOversizedMailboxTickets);
                }

                // Send overusage mailbox reports to notification emails if exists
                foreach (var orgDetails in organizationsWithSettings.Where(x => x.generalSettings != null))
                {
                    // Reports go only to orgs that have notification turned on and a non-blank
                    // email address. The null filter above never removes an entry, because missing
                    // settings were replaced by defaults.
                    if (orgDetails.generalSettings.NotifyOversizedMailboxes
                    && !string.IsNullOrWhiteSpace(orgDetails.generalSettings.NotifyOversizedMailboxesEmail))
                    {
                        // Deleted-user mailboxes are excluded, so an org whose matched mailboxes
                        // are all deleted gets an empty list.
                        var orgMailboxes = customerOrganizationMailboxesToCheck.Select(x => x.organizationMailbox).Where(x => x.OrgItemId == orgDetails.orgId).ToList();
                        await SendReportForCustomerAsync(orgDetails.generalSettings.NotifyOversizedMailboxesEmail,
                            orgDetails.orgName,
                            orgDetails.orgId, customer, orgMailboxes);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-mailbox loop, such as the ConnectWise fetch,
                // saving and sending reports.
                _taskManager.WriteError(ex, "Error during proccess customer " + customer.UserName);
            }
        });

        // Runs once after all customers, with every id gathered, including those passed to the
        // create and recreate helpers.
        await _connectWiseController.Value.CleanOrphanOversizedMailboxes(existingCwTicketIdsForAllCustomers);
    }
}
