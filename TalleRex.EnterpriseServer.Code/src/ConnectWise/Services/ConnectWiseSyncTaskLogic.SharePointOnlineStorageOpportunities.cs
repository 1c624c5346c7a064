/*
 * Synchronizes SharePoint Online storage usage items with ConnectWise Opportunities and Tickets.
 * The Opportunity pass loads every stored Opportunity record once and removes records whose
 * organizations no longer exist. For each item it then asks the episode rules whether to end the
 * tenant's open episode, create a new Opportunity, or fold the item's organizations into the open
 * record, and it copies the Opportunity's ConnectWise details back onto the item. The in-memory
 * record list is shared with the helpers, which add and remove entries, so later items in the same
 * run see earlier changes. The Ticket pass bundles settings, API client, context and records into
 * one run object, processes each item, then makes a final pass over the whole run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Maps a risky-user risk level to the matching ConnectWise ticket priority.
        /// Anything other than explicit Low/Medium/Informational is treated as the highest (High) priority.
        /// </summary>
        private static string GetTicketPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings,
            RiskyUserRiskLevelEnum? riskLevelEnum)
        {
            if (riskLevelEnum.HasValue)
            {
                switch (riskLevelEnum.Value)
                {
                    case RiskyUserRiskLevelEnum.Informational:
                        return connectWisePolicySettings.TicketIncidentPriorityInformational;
                    case RiskyUserRiskLevelEnum.Low:
                        return connectWisePolicySettings.TicketIncidentPriorityLow;
                    case RiskyUserRiskLevelEnum.Medium:
                        return connectWisePolicySettings.TicketIncidentPriorityMedium;
                    default:
                        return connectWisePolicySettings.TicketIncidentPriorityHigh;
                }
            }

            // A missing risk level gets the same High priority as any level the switch does not
            // name.
            return connectWisePolicySettings.TicketIncidentPriorityHigh;
        }

        public async Task RunSyncSharePointOnlineStorageOpportunities(List<SharePointOnlineStorageItem> items, int organizationItemId,
            int notificationPercentage, bool enableCreatingConnectwiseOpportunities)
        {
            // An empty list stops here, before logging or settings checks; the ticket pass below
            // still runs with no items when stored tickets exist.
            if (!items.Any())
            {
                return;
            }

            _taskManager.Write("Process SharePoint Online Storage Opportunities");

            if (!enableCreatingConnectwiseOpportunities)
            {
                // Existing Opportunities are still processed; only creation is skipped.
                _taskManager.Write("Creating ConnectWise Opportunities is disabled");
            }

            // When verification fails the method returns before any database context is created.
            var (isSettingsVerified, connectWiseSettings) = VerifyConnectWiseSettings();

            if (!isSettingsVerified)
            {
                return;
            }

            // The context is disposed in the finally block whether items fail, cancellation
            // propagates, or the loop completes.
            var db = _dbContextFactory.Create();

            try
            {
                // The full table is read once; this list is the working set that per-item lookups
                // filter and that creation and cleanup modify.
                var records = db.SharePointOnlineStorageOpportunities.ToList();

                CleanSharePointOnlineStorageOpportunities(db, records);

                // Cleanup removals are committed before the loop, so they persist even if
                // cancellation stops the loop before any per-item save.
                await db.SaveChangesAsync();

                foreach (var item in items)
                {
                    // An OperationCanceledException raised here or inside the try is rethrown
                    // below rather than logged, so it ends the whole run.
                    _taskManager.InterruptionPoint();

                    try
                    {
                        // Ended episodes are ignored, so after an episode ends a later item for
                        // the same tenant can open a new one; among open records the newest by
                        // CreatedDate wins.
                        var record = records
                            .Where(x => x.TenantId == item.TenantId && !x.IsEpisodeEnded)
                            .OrderByDescending(x => x.CreatedDate)
                            .FirstOrDefault();

                        // Besides EndEpisode and CreateOpportunity, any other action only
                        // refreshes the organizations of an open record, if one exists.
                        var action = SharePointOnlineStorageEpisodeRules.Decide(
                            item.DataAvailable, item.UsagePercent, notificationPercentage, record != null);

                        if (action == SharePointOnlineStorageEpisodeAction.EndEpisode)
                        {
                            _taskManager.Write($"Organization(s): {item.OrganizationNames}. Usage is below {notificationPercentage}%: the episode of Opportunity #{record!.OpportunityId} is ended.");
                            // The row is kept and only flagged as ended; clearing the local record
                            // skips the info fill, so the item carries no Opportunity data.
                            record!.IsEpisodeEnded = true;
                            record = null;
                        }
                        else if (action == SharePointOnlineStorageEpisodeAction.CreateOpportunity)
                        {
                            // Returns null when creation is disabled or blocked, or when
                            // ConnectWise refuses or fails, in which case no info is filled.
                            record = await CreateSharePointOnlineStorageOpportunityAsync(db, records, connectWiseSettings, item,
                                enableCreatingConnectwiseOpportunities);
                        }
                        else if (record != null)
                        {
                            var merged = MergeSharePointOnlineStorageOrganizations(record.OrgItemIds, record.OrganizationNames, item, organizationItemId);
                            record.OrgItemIds = merged.OrgItemIds;
                            record.OrganizationNames = merged.OrganizationNames;
                        }

                        if (record != null)
                        {
                            await FillSharePointOnlineStorageOpportunityInfoAsync(item, record, connectWiseSettings);
                        }

                        // Saving per item keeps the changes of earlier items when a later item
                        // fails.
                        await db.SaveChangesAsync();
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Tracked changes made before the failure are not rolled back, so the next
                        // item's SaveChangesAsync can still persist them.
                        _taskManager.WriteError(ex, $"Error during process SharePoint Online Storage Opportunity of organization(s) '{item.OrganizationNames}'");
                    }
                }
            }
            finally
            {
                if (db != null) await db.DisposeAsync();
            }
        }

        private async Task<SharePointOnlineStorageOpportunityEntity> CreateSharePointOnlineStorageOpportunityAsync(
            EnterpriseServerContext db,
            List<SharePointOnlineStorageOpportunityEntity> records,
            ConnectWisePolicySettingsModel connectWiseSettings,
            SharePointOnlineStorageItem item,
            bool enableCreating)
        {
            // When creation is disabled, nothing is looked up and the caller's record stays null.
            if (!enableCreating)
            {
                return null;
            }

            // A single organization in the item that opts out blocks creation for the whole item;
            // missing general settings count as not opted out.
            foreach (var organization in item.Organizations)
            {
                if (_organizationController.Value.GetOrganizationGeneralSettings(organization.OrgItemId)?.DisableOpportunityAutoCreationForSharePointStorage ?? false)
                {
                    _taskManager.Write($"Disable CW Opportunity Auto-Creation for SharePoint Storage is set for organization '{organization.Name}'. Opportunity is not created for organization(s) '{item.OrganizationNames}'.");
                    return null;
                }
            }

            // Resolved at most once per item and cached on it.
            var companyId = GetSharePointOnlineStorageConnectWiseCompanyId(item);

            if (companyId == null)
            {
                _taskManager.WriteWarning($"ConnectWise CompanyID is not set for organization(s) '{item.OrganizationNames}'. Opportunity is not created.");
                return null;
            }

            // The name is cut to OpportunityNameMaxLength; the notes use the report's number
            // formatting for usage, limit and percentage.
            var createOptions = new CreateOpportunityOptions
            {
                Name = $"SharePoint Online storage upgrade for {item.OrganizationNames}".Truncate(OpportunityNameMaxLength),
                Notes = $"SharePoint Online storage usage: {SharePointOnlineStorageReport.Format(item.UsageSizeGb)} GB of {SharePointOnlineStorageReport.Format(item.LimitSizeGb)} GB ({SharePointOnlineStorageReport.Format(item.UsagePercent)}%).",
                DefaultSalesRepIdentity = connectWiseSettings.SharePointOnlineStorageOpportunitySalesRepDefault,
                ClosedDate = DateTimeOffset.UtcNow
            };

            int opportunityId;

            try
            {
                // Each failure path below returns null without storing a record, so a later run
                // finds no open record for this tenant.
                opportunityId = await _connectWiseController.Value.CreateOpportunityAsync(createOptions, companyId);
            }
            catch (NoDefaultContactException)
            {
                // The company has no default contact: no Opportunity is created,
                // but the reason is surfaced via the status.
                _taskManager.Write($"ConnectWise company {companyId} has no default contact — Opportunity skipped");
                // The reason is reported through the item's status; because null is returned, the
                // info fill never overwrites it.
                item.OpportunityStatus = SharePointOnlineStorageNoDefaultContactStatus;
                return null;
            }
            catch (NoOpportunitySalesRepException)
            {
                // The company has no sales rep in its team and no default sales rep is configured.
                _taskManager.Write($"ConnectWise company {companyId} has no sales rep in its team and Sales Rep Default Identity is empty — Opportunity skipped");
                item.OpportunityStatus = SharePointOnlineStorageNoSalesRepStatus;
                return null;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Creating ConnectWise Opportunity for organization(s) '{item.OrganizationNames}' is failed.");
                return null;
            }

            var record = new SharePointOnlineStorageOpportunityEntity
            {
                TenantId = item.TenantId,
                OrgItemIds = GetSharePointOnlineStorageOrgItemIds(item),
                OrganizationNames = item.OrganizationNames,
                OpportunityId = opportunityId,
                CreatedDate = _clock.GetCurrentInstant().ToDateTimeUtc()
            };

            db.SharePointOnlineStorageOpportunities.Add(record);
            // Adding to the shared list as well as the context lets later items of the same tenant
            // in this run find this record as the open one.
            records.Add(record);

            // Saved at once so the link between the new Opportunity ID and the tenant is stored
            // even if the later info fill throws.
            await db.SaveChangesAsync();

            _taskManager.Write($"Opportunity #{opportunityId} was created for organization(s) '{item.OrganizationNames}'.");

            return record;
        }

        private async Task FillSharePointOnlineStorageOpportunityInfoAsync(SharePointOnlineStorageItem item,
            SharePointOnlineStorageOpportunityEntity record, ConnectWisePolicySettingsModel connectWiseSettings)
        {
            // When ConnectWise has no such Opportunity, the record is kept and the item is left
            // without Opportunity details.
            var opportunity = await _connectWiseController.Value.TryGetOpportunityAsync(record.OpportunityId);

            if (opportunity == null)
            {
                _taskManager.Write($"Opportunity #{record.OpportunityId} of organization(s) '{item.OrganizationNames}' was not found in ConnectWise.");
                return;
            }

            var lostStatus = connectWiseSettings.SharePointOnlineStorageOpportunityLostStatusValue;

            item.OpportunityId = record.OpportunityId;
            item.OpportunityStatus = opportunity.Status;
            item.OpportunitySalesRep = opportunity.PrimarySalesRep;
            // With no lost status configured, no Opportunity is ever flagged as lost; otherwise
            // the status is compared using EqualsCI.
            item.OpportunityIsLost = !string.IsNullOrWhiteSpace(lostStatus) && opportunity.Status.EqualsCI(lostStatus);
        }

        private string GetSharePointOnlineStorageConnectWiseCompanyId(SharePointOnlineStorageItem item)
        {
            // The flag caches a null result too, so an item with no company ID is not queried
            // again.
            if (!item.ConnectWiseCompanyIdResolved)
            {
                // The first organization, in item order, whose package owner has a non-blank
                // company ID wins; for example, orgs A (owner without ID) and B (owner with "123")
                // yield "123".
                item.ConnectWiseCompanyId = item.Organizations
                    .Select(org => _userController.Value.GetUser(_packageController.Value.GetPackage(org.PackageId).UserId).ConnectWiseCompanyId)
                    .FirstOrDefault(companyId => !string.IsNullOrWhiteSpace(companyId));

                item.ConnectWiseCompanyIdResolved = true;
            }

            return item.ConnectWiseCompanyId;
        }

        private static (string OrgItemIds, string OrganizationNames) MergeSharePointOnlineStorageOrganizations(string recordOrgItemIds,
            string recordOrganizationNames, SharePointOnlineStorageItem item, int organizationItemId)
        {
            // A non-positive organizationItemId replaces both stored fields with the item's
            // current organizations and names.
            if (organizationItemId <= 0)
            {
                return (GetSharePointOnlineStorageOrgItemIds(item), item.OrganizationNames);
            }

            // Union keeps first-seen order and drops duplicates: stored "5,7" with item orgs 7 and
            // 9 gives "5,7,9", while the stored names are kept unchanged.
            var orgItemIds = ParseSharePointOnlineStorageOrgItemIds(recordOrgItemIds).Union(item.Organizations.Select(x => x.OrgItemId));

            return (string.Join(",", orgItemIds.Select(x => x.ToString(CultureInfo.InvariantCulture))), recordOrganizationNames);
        }

        private static string GetSharePointOnlineStorageOrgItemIds(SharePointOnlineStorageItem item)
        {
            // Invariant formatting keeps the stored list parseable by
            // ParseSharePointOnlineStorageOrgItemIds; orgs 12 and 15 give "12,15".
            return string.Join(",", item.Organizations.Select(x => x.OrgItemId.ToString(CultureInfo.InvariantCulture)));
        }

        private static void CleanSharePointOnlineStorageOpportunities(EnterpriseServerContext db, List<SharePointOnlineStorageOpportunityEntity> records)
        {
            if (!records.Any())
            {
                return;
            }

            // Each record's stored ID list is parsed once and reused by the existence check below.
            var recordOrgItemIds = records.ToDictionary(x => x, x => ParseSharePointOnlineStorageOrgItemIds(x.OrgItemIds).ToList());
            var allOrgItemIds = recordOrgItemIds.Values.SelectMany(x => x).Distinct().ToList();
            // A single query returns which of the referenced organization IDs still exist.
            var existingOrgItemIds = db.ExchangeOrganizations.Where(x => allOrgItemIds.Contains(x.ItemID)).Select(x => x.ItemID).ToHashSet();

            // A record is obsolete only when none of its IDs exists: "5,9" with only 9 existing is
            // kept, and a record with an empty list is always removed.
            var obsolete = records.Where(x => !recordOrgItemIds[x].Any(existingOrgItemIds.Contains)).ToList();

            db.SharePointOnlineStorageOpportunities.RemoveRange(obsolete);
            // Removing from the in-memory list too stops the item loop from selecting a deleted
            // record.
            records.RemoveAll(obsolete.Contains);
        }

        private static IEnumerable<int> ParseSharePointOnlineStorageOrgItemIds(string orgItemIds)
        {
            // A null list parses as empty, and empty entries are skipped, so "5,,9" yields 5 and
            // 9.
            return (orgItemIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x, CultureInfo.InvariantCulture));
        }

        public async Task RunSyncSharePointOnlineStorageTickets(List<SharePointOnlineStorageItem> items, int rootPackageId, int organizationItemId,
            bool enableCreatingConnectwiseTickets, int autoCloseThreshold, bool skipAfterHours)
        {
            _taskManager.Write("Process SharePoint Online Storage Tickets");

            if (!enableCreatingConnectwiseTickets)
            {
                // Existing tickets are still processed; only creating new tickets is skipped.
                _taskManager.Write("Creating ConnectWise Tickets is disabled");
            }

            var (isSettingsVerified, connectWiseSettings) = VerifyConnectWiseSettings();

            if (!isSettingsVerified)
            {
                return;
            }

            var canCreate = enableCreatingConnectwiseTickets;

            // A blank board name turns off only creation; existing tickets are still processed.
            if (canCreate && string.IsNullOrWhiteSpace(connectWiseSettings.TicketSharePointOnlineStorageBoardName))
            {
                _taskManager.Write("SharePoint Online Storage Ticket Settings are not configured");
                canCreate = false;
            }

            var db = _dbContextFactory.Create();

            try
            {
                var records = db.SharePointOnlineStorageTickets.ToList();

                // Nothing to do: no current items and no existing tickets
                if (!items.Any() && !records.Any())
                {
                    return;
                }

                // One API client is built per run and shared by every item and the final pass.
                var client = new ConnectWiseApiClient(connectWiseSettings.ApiUrl, connectWiseSettings.CompanyId,
                    connectWiseSettings.PublicKey, connectWiseSettings.PrivateKey, connectWiseSettings.ClientId, _userController);

                // The run object carries the state shared by per-item processing and the final
                // pass, including the loaded ticket records.
                var run = new SharePointOnlineStorageTicketRun
                {
                    Settings = connectWiseSettings,
                    Client = client,
                    Db = db,
                    Records = records,
                    CanCreate = canCreate,
                    AutoCloseThreshold = autoCloseThreshold,
                    SkipAfterHours = skipAfterHours,
                    OrganizationItemId = organizationItemId
                };

                foreach (var item in items)
                {
                    _taskManager.InterruptionPoint();

                    try
                    {
                        await ProcessSharePointOnlineStorageTicketAsync(run, item);

                        await db.SaveChangesAsync();
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error during process SharePoint Online Storage ticket of organization(s) '{item.OrganizationNames}'");
                    }
                }

                // This call sits outside the per-item error handling, so an exception here
                // propagates to the caller after the context is disposed.
                await ProcessSharePointOnlineStorageGoneTenantsAsync(run, items, rootPackageId, organizationItemId);
            }
            finally
            {
                if (db != null) await db.DisposeAsync();
            }
        }
    }
}
