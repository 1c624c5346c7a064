/*
 * Keeps an organization's local records in step with its Microsoft 365 tenant. Administrative
 * units and their members follow stored locations, and mailbox aliases, distribution lists,
 * dynamic lists and Microsoft 365 groups are pulled from or pushed to Exchange Online. Tenant
 * domains are added locally, and licence subscriptions are resized or stopped from renewing
 * against allocated quotas. Most public entry points run inside a task-manager task: they fetch
 * the organization and its online-service proxy, then loop over items, catching each item's
 * failure so the rest continue. Results collect messages and errors, and local changes go through
 * the data provider or a short-lived database context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using ExchangeAccountTypeExtensions = TalleRex.Providers.Base.HostedSolution.ExchangeAccountTypeExtensions;
using OrganizationLocation = TalleRex.Providers.HostedSolution.OrganizationLocation;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Every collaborating controller is held as a deferred reference and read through .Value only
    /// where a method needs it. Each operation that touches the entity model creates its own
    /// database context with a using declaration, so no tracked entity outlives the call that
    /// loaded it.
    /// </summary>
    public class Office365SyncController : IOffice365SyncController, IController
    {
        private const string Smtp = "smtp:";
        /// <summary>
        /// Text used both for the ItemNotFoundException thrown or recorded on the import paths and
        /// for the NullReferenceException placed in results when the organization lookup returns
        /// null.
        /// </summary>
        private const string OrganizationNotFound = "Organization not found";
        /// <summary>
        /// Task source name under which every task started by this controller is recorded.
        /// </summary>
        private const string MicrosoftOnlineServices = "MICROSOFT_ONLINE_SERVICES";

        /// <summary>
        /// Data provider for direct row updates such as sync flags, Azure object ids, addresses and
        /// account deletion; the context factory below is used for location and address queries
        /// through the entity model.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// Deferred controller references; each is resolved through .Value at the point of use, not
        /// in the constructor.
        /// </summary>
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<IOffice365LicensesController> _office365LicensesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<ISystemController> _systemController;
        /// <summary>
        /// Task manager that opens tasks, writes the task log and warnings, and offers interruption
        /// points between items of long loops.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IObjectAuditLogController> _objectAuditLogController;
        /// <summary>
        /// Service that applies quantity and auto-renew changes to a subscription; every quantity
        /// change made in this class goes through it.
        /// </summary>
        private readonly ISubscriptionQuantityService _subscriptionQuantityService;

        /// <summary>
        /// Only stores the injected services; no remote or database work happens here.
        /// </summary>
        public Office365SyncController(
            SecurityContext securityContext,
            Defer<IOrganizationController> organizationController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IPackageController> packageController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IUserController> userController,
            Defer<IServerController> serverController,
            Defer<IOffice365LicensesController> office365LicensesController,
            ITaskManager taskManager,
            Defer<ISystemController> systemController,
            IDataProvider dataProvider,
            IDbContextFactory dbContextFactory,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<ISchedulerController> schedulerController,
            Defer<IObjectAuditLogController> objectAuditLogController,
            ISubscriptionQuantityService subscriptionQuantityService)
        {
            _subscriptionQuantityService = subscriptionQuantityService;
            _dataProvider = dataProvider;
            _dbContextFactory = dbContextFactory;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _schedulerController = schedulerController;
            _systemController = systemController;
            _securityContext = securityContext;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeServerController = exchangeServerController;
            _packageController = packageController;
            _exchangeOnlineController = exchangeOnlineController;
            _userController = userController;
            _serverController = serverController;
            _office365LicensesController = office365LicensesController;
            _taskManager = taskManager;
            _objectAuditLogController = objectAuditLogController;
        }

        /// <summary>
        /// Gives each stored location of the organization its own administrative unit. A location
        /// without a unit id is first matched to an existing unit by display name, and otherwise a
        /// unit is created. A location with an id gets its unit recreated if it vanished, or
        /// renamed if its name or description drifted. New ids are written to the tracked location
        /// entities and saved once at the end.
        /// </summary>
        public ResultObject SyncAdministrativeUnits(int itemId)
        {
            // The lambda receives the task's result object and always returns it; errors are added
            // to it instead of being thrown to the caller.
            return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "SYNC_ADMINISTRATIVE_UNITS", result =>
            {
                try
                {
                    // Returns the proxy, and through the out parameter the organization's
                    // Microsoft 365 settings; a null tenant id means nothing is synced and the
                    // empty result is returned.
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, itemId);

                    if (o365.TenantId != null)
                    {
                        // The location rows are loaded through this context, so the AzureObjectId
                        // values assigned to them later are persisted by its SaveChanges.
                        using var db = _dbContextFactory.Create();
                        // Runs only when the organization setting or the effective user's policy
                        // enables administrative-unit sync; otherwise the result stays empty.
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return result;
                        }

                        var org = _organizationController.Value.GetOrganization(itemId, false);
                        if (org == null)
                        {
                            return result;
                        }
                        // Proxy for the organization's directory service; it supplies each
                        // location's address and city, from which the unit description is built.
                        var organizationProxy = _organizationController.Value.GetOrganizationProxy(org.ServiceId);

                        var organizationLocations = db.OrganizationLocations
                            .Where(l => l.ItemId == itemId).ToList();

                        // Format "D" gives the hyphenated 36-character lowercase GUID text that
                        // every proxy call here takes as the tenant id.
                        var tenantId = o365.TenantId.Value.ToString("D");
                        // All units are fetched once and then searched in memory for each
                        // location, rather than queried per location.
                        var allAdministrativeUnits = mos.GetAllAdministrativeUnits(tenantId);

                        var changed = false;

                        foreach (var location in organizationLocations)
                        {
                            try
                            {
                                // Read per location. A failure here, or in the create or update
                                // calls, is logged with the location id and the loop moves on to
                                // the next location.
                                var locationInAd = organizationProxy.GetLocationSettings(org.OrganizationId, location.LocationId);

                                // A location never linked to a unit always counts as changed,
                                // because it either adopts an existing unit's id or receives the
                                // id of a newly created one.
                                if (!location.AzureObjectId.HasValue)
                                {
                                    CreateAdministrativeUnitFirstTime(allAdministrativeUnits, location, mos, tenantId, locationInAd, result);
                                    changed = true;
                                }
                                else
                                {
                                    // Only a recreated unit changes the entity; a rename or
                                    // description update leaves the stored id as it is and returns
                                    // false.
                                    changed |= CreateOrUpdateAdministrativeUnit(location, allAdministrativeUnits, mos, tenantId, locationInAd, result);
                                }
                            }
                            catch (Exception e)
                            {
                                var message = $"location = '{location.LocationId}', {e.Message}";
                                LogError(result, message, e);
                            }
                        }

                        // Nothing is written when no location gained or changed its unit id.
                        if (changed)
                        {
                            db.SaveChanges();
                        }
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // Failures outside the per-location loop, such as fetching all units, end the
                    // run, but they are returned in the result rather than thrown.
                    var message = $"SyncAdministrativeUnits error. ItemId = {itemId}, {e.Message}";
                    LogError(result, message, e);

                    return result;
                }
            });
        }

        /// <summary>
        /// Deletes local distribution-list accounts whose groups are gone from Exchange Online.
        /// Candidates are chosen from stored addresses and the cloud address list. A whole-run
        /// refusal check can stop everything, and each remaining candidate is probed once more
        /// before its rows are removed.
        /// </summary>
        public ResultObject RemoveOrphanedDLists(int itemId)
        {
            return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "REMOVE_ORPHANED_DISTRIBUTIONS_LISTS", result =>
            {
                try
                {
                    // The organization is read for its name, which appears in warnings and log
                    // lines.
                    var org = _organizationController.Value.GetOrganization(itemId);
                    // An organization that has never been synchronized to Microsoft 365 has no tenant,
                    // so every stored distribution group would look missing; it is skipped.
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    if (!o365Settings.TenantId.HasValue)
                    {
                        return result;
                    }

                    var distributionGroupsInOrg = _organizationController.Value.GetOrganizationAccountsByType(itemId, ExchangeAccountType.DistributionList);
                    // With no local lists there is nothing to compare, so the cloud is not queried
                    // at all.
                    if (distributionGroupsInOrg.Length == 0)
                    {
                        return result;
                    }

                    // A null reply becomes an empty list, and null entries and blank addresses are
                    // dropped before any matching.
                    var distributionListsInCloud = _exchangeOnlineController.Value.GetExchangeOnlineDistributionGroupsFromExchange(itemId) ?? new List<ExchangeOnlineDistributionGroupTableItem>();
                    var distributionListsEmail = distributionListsInCloud.Select(g => g?.EmailAddress).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();

                    using var db = _dbContextFactory.Create();
                    var accountIds = distributionGroupsInOrg.Select(l => l.AccountId).ToList();
                    // Stored addresses of all local lists are loaded in one query and grouped by
                    // account id. Indexing an ILookup with an id that has no rows yields an empty
                    // sequence instead of throwing.
                    var storedAddresses = db.ExchangeAccountEmailAddresses
                        .Where(a => accountIds.Contains(a.AccountID))
                        .Select(a => new { a.AccountID, a.EmailAddress })
                        .AsEnumerable()
                        .ToLookup(a => a.AccountID, a => a.EmailAddress);

                    // The callback hands the candidate finder each list's stored addresses from
                    // the lookup above.
                    var distributionsForDelete = OrphanedDistributionLists.FindCandidates(
                        distributionGroupsInOrg,
                        accountId => storedAddresses[accountId],
                        distributionListsEmail);

                    // Deletion cannot be undone, so the safety decision lives in OrphanedDistributionLists.
                    var refusal = OrphanedDistributionLists.RefusalReason(distributionGroupsInOrg.Length, distributionListsEmail.Count, distributionsForDelete.Count);
                    // A non-null reason cancels the whole run with a warning naming the
                    // organization, and no list is deleted.
                    if (refusal != null)
                    {
                        _taskManager.WriteWarning($"Org '{org.Name}'. {refusal}");
                        return result;
                    }

                    // Candidates are deleted one by one, each with its own SaveChanges, so lists
                    // already removed stay removed if a later one throws into the outer catch.
                    foreach (var distributionList in distributionsForDelete)
                    {
                        RemoveOrphanedDListIfGone(itemId, db, distributionList, org, result);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var message = $"RemoveOrphanedDLists error. ItemId = {itemId}, {e.Message}";
                    LogError(result, message, e);

                    return result;
                }
            });
        }

        // Deletes a candidate distribution list only if the group is confirmed absent from
        // Exchange Online; a failed check keeps the list.
        private void RemoveOrphanedDListIfGone(int itemId, EnterpriseServerContext db,
            ExchangeAccount distributionList, ServiceProviderItem organization, ResultObject result)
        {
            // Without a primary address the existence probe has nothing to ask for, so the list is
            // kept and a warning is written.
            if (string.IsNullOrWhiteSpace(distributionList.PrimaryEmailAddress))
            {
                _taskManager.WriteWarning($"DList '{distributionList.DisplayName}' kept: it has no primary email address to check");
                return;
            }

            try
            {
                // A group found under the address keeps the list; only a definite negative answer
                // falls through to deletion, and an exception keeps it too.
                if (_exchangeOnlineController.Value.DistributionGroupWithEmailAddressExists(itemId, distributionList.PrimaryEmailAddress))
                {
                    return;
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteWarning(e, $"DList '{distributionList.DisplayName}' kept: could not confirm it was deleted");
                return;
            }

            // The account row is re-read through this context so that it and all its address rows
            // are deleted together in one SaveChanges.
            var dList = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == distributionList.AccountId);
            if (dList != null)
            {
                var emailAddresses = db.ExchangeAccountEmailAddresses.Where(a => a.AccountID == dList.AccountID);
                db.ExchangeAccountEmailAddresses.RemoveRange(emailAddresses);
                db.ExchangeAccounts.Remove(dList);
                db.SaveChanges();
            }

            LogInfo(result, $"Org '{organization.Name}'. Orphaned DList '{distributionList.DisplayName}' removed from DB");
        }

        /// <summary>
        /// Brings unit membership in line with each Microsoft 365 user's stored location: the user
        /// is added to the unit of that location and removed from every other unit listing them.
        /// Membership of all units is read once up front and is not refreshed while users are
        /// processed.
        /// </summary>
        public ResultObject SyncAdministrativeUnitsUsers(int itemId)
        {
            return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "SYNC_ADMINISTRATIVE_UNITS_USERS", result =>
            {
                try
                {
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, itemId);

                    if (o365.TenantId != null)
                    {
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return result;
                        }

                        var tenantId = o365.TenantId.Value.ToString("D");
                        var allAdministrativeUnits = mos.GetAllAdministrativeUnits(tenantId);

                        // Maps unit id to member identifiers; a unit whose member list could not
                        // be read maps to an empty array.
                        var administrativeUnitsWithUsers = GetAdministrativeUnitsWithUsers(allAdministrativeUnits, mos, tenantId);

                        // Only users synced to Microsoft 365 are considered, since the unit calls
                        // work on their principal name and object id.
                        var users = _organizationController.Value.GetOrganizationUsers(itemId)
                            .Where(u => u.IsO365Account);

                        foreach (var user in users)
                        {
                            try
                            {
                                // Each user is handled inside its own try, so a failed membership
                                // call is logged with the user's location id and name and the
                                // remaining users continue.
                                ProcessUserLocation(user, administrativeUnitsWithUsers, allAdministrativeUnits, mos, tenantId, result);
                            }
                            catch (Exception e)
                            {
                                var message = $"user = {user.UserPrincipalName}, " +
                                              $"OrganizationLocationId={user.OrganizationLocationId}, " +
                                              $"OrganizationLocationName='{user.OrganizationLocationName}' {e.Message}";
                                LogError(result, message, e);
                            }
                        }
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var message = $"itemId = {itemId}, {e.Message}";
                    LogError(result, message, e);

                    return result;
                }
            });
        }

        /// <summary>
        /// Creates a unit for one location and stores its id on the location row. The display name
        /// is the location id, and the description comes from the directory's address and city.
        /// Errors are written to the task log and rethrown to the caller.
        /// </summary>
        public void AddAdministrativeUnit(int itemId, int locationId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "ADD_ADMINISTRATIVE_UNIT", () =>
            {
                _taskManager.WriteParameter("ItemId", itemId);
                try
                {
                    using var db = _dbContextFactory.Create();
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, itemId);

                    if (o365.TenantId != null)
                    {
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return;
                        }

                        var org = _organizationController.Value.GetOrganization(itemId, false);
                        if (org == null)
                        {
                            return;
                        }
                        var organizationProxy = _organizationController.Value.GetOrganizationProxy(org.ServiceId);

                        var tenantId = o365.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                        // Find looks the row up by primary key; a missing location skips creation,
                        // and the SaveChanges below then has nothing to write.
                        var location = db.OrganizationLocations.Find(locationId);
                        if (location != null)
                        {
                            var locationInAd = organizationProxy.GetLocationSettings(org.OrganizationId, location.LocationId);

                            var adminUnit = mos.CreateAdministrativeUnit(tenantId, new AadAdministrativeUnit
                            {
                                DisplayName = location.LocationId,
                                Description = GetLocationDescription(locationInAd)
                            });

                            // The unit id must be GUID text; otherwise Guid.Parse throws, and the
                            // catch below logs and rethrows.
                            location.AzureObjectId = Guid.Parse(adminUnit.Id, CultureInfo.InvariantCulture);
                        }

                        db.SaveChanges();
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }, false);
        }

        /// <summary>
        /// Adds a Microsoft 365 user to the unit of the given location. Users not synced,
        /// organizations without a tenant, and organizations with unit sync disabled are skipped
        /// without error.
        /// </summary>
        public void AddUserToAdministrativeUnit(OrganizationUser user, int locationId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "ADD_USER_TO_ADMINISTRATIVE_UNIT", () =>
            {
                try
                {
                    if (!user.IsO365Account)
                    {
                        return;
                    }

                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, user.ItemId);

                    if (o365.TenantId != null)
                    {
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return;
                        }

                        var tenantId = o365.TenantId.Value.ToString("D");
                        AddUserToAdministrativeUnit(user, locationId, mos, tenantId);
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }, false);
        }

        /// <summary>
        /// Moves a user between units. Removal from the old location's unit runs first and
        /// tolerates a membership that is not found; then the user is added to the new location's
        /// unit if that location has one.
        /// </summary>
        public void ChangeUserAdministrativeUnit(OrganizationUser user, int? locationIdOld, int? locationIdNew)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "ADD_CHANE_USER_ADMINISTRATIVE_UNIT", () =>
            {
                try
                {
                    if (!user.IsO365Account)
                    {
                        return;
                    }

                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, user.ItemId);

                    if (o365.TenantId != null)
                    {
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return;
                        }

                        var tenantId = o365.TenantId.Value.ToString("D");

                        // A null old location means the user had none, so only the add step runs.
                        if (locationIdOld != null)
                        {
                            RemoveUserFromAdministrativeUnit(user, locationIdOld.Value, mos, tenantId);
                        }

                        AddUserToAdministrativeUnit(user, locationIdNew, mos, tenantId);
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }, false);
        }

        /// <summary>
        /// Deletes a unit by its id in the tenant. Local location rows are not touched here, so any
        /// location still holding this id keeps it.
        /// </summary>
        public void RemoveAdministrativeUnit(int itemId, string administrativeUnitId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "ADD_ADMINISTRATIVE_UNIT", () =>
            {
                _taskManager.WriteParameter("ItemId", itemId);
                try
                {
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, itemId);

                    if (o365.TenantId != null)
                    {
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return;
                        }

                        var tenantId = o365.TenantId.Value.ToString("D");
                        mos.DeleteAdministrativeUnit(tenantId, administrativeUnitId);
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }, false);
        }

        /// <summary>
        /// Pushes the current name and description of the location linked to the given unit id;
        /// when no location holds that id, no call is made.
        /// </summary>
        public void UpdateAdministrativeUnit(int itemId, string administrativeUnitId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "UPDATE_ADMINISTRATIVE_UNIT", () =>
            {
                _taskManager.WriteParameter("ItemId", itemId);

                try
                {
                    using var db = _dbContextFactory.Create();
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365, itemId);

                    if (o365.TenantId != null)
                    {
                        if (!SyncAdminUnitsEnabled(o365))
                        {
                            return;
                        }

                        var org = _organizationController.Value.GetOrganization(itemId, false);
                        if (org == null)
                        {
                            return;
                        }
                        var organizationProxy = _organizationController.Value.GetOrganizationProxy(org.ServiceId);

                        var tenantId = o365.TenantId.Value.ToString("D");
                        // The location is found by comparing its stored AzureObjectId with the
                        // parsed unit id.
                        var location = db.OrganizationLocations.FirstOrDefault(l => l.AzureObjectId == Guid.Parse(administrativeUnitId));
                        if (location != null)
                        {
                            var locationInAd = organizationProxy.GetLocationSettings(org.OrganizationId, location.LocationId);

                            mos.UpdateAdministrativeUnit(tenantId,
                                new AadAdministrativeUnit
                                {
                                    Id = administrativeUnitId,
                                    DisplayName = location.LocationId,
                                    Description = GetLocationDescription(locationInAd),
                                });
                        }
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }, false);
        }

        /// <summary>
        /// Handles a location that already has a unit id. If that id is missing from the tenant's
        /// unit list, a new unit is created, its id replaces the stored one, and the method returns
        /// true. Otherwise the unit is updated when its display name differs from the location id
        /// or its description differs from the derived one. That path returns false, because the
        /// location row itself is unchanged.
        /// </summary>
        private bool CreateOrUpdateAdministrativeUnit(
            OrganizationLocationsEntity location,
            AadAdministrativeUnit[] allAdministrativeUnits,
            MicrosoftOnlineServicesProxy mos,
            string tenantId,
            OrganizationLocation locationInAd,
            ResultObject result)
        {
            if (location.AzureObjectId != null)
            {
                var administrativeInitId = location.AzureObjectId.Value.ToString("D");
                var description = GetLocationDescription(locationInAd);

                // Id comparison ignores case, so upper- and lower-case forms of the same GUID text
                // count as the same unit.
                if (allAdministrativeUnits.All(u => !u.Id.EqualsCI(administrativeInitId)))
                {
                    var adminUnit = mos.CreateAdministrativeUnit(tenantId, new AadAdministrativeUnit
                    {
                        DisplayName = location.LocationId,
                        Description = description
                    });

                    location.AzureObjectId = new Guid(adminUnit.Id);

                    LogInfo(result, $"New Administrative unit was created '{adminUnit.DisplayName}'");

                    return true;
                }

                var current = allAdministrativeUnits.FirstOrDefault(u => u.Id == administrativeInitId);

                if (current != null)
                {
                    // The display-name comparison is ordinal and case-sensitive, so a change in
                    // letter case alone still triggers an update.
                    if (!current.DisplayName.Equals(location.LocationId) || !string.Equals(current.Description, description))
                    {
                        mos.UpdateAdministrativeUnit(tenantId, new AadAdministrativeUnit
                        {
                            Id = current.Id,
                            DisplayName = location.LocationId,
                            Description = description
                        });

                        LogInfo(result, $"Administrative unit was updated '{location.LocationId}'");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds 'Address, City' and strips the separator when either side is empty, falling back
        /// to the location id when both are. '1 Main St' with '' gives '1 Main St', and '' with
        /// 'Paris' gives 'Paris'. Both empty give ', ', which trims to '', so the location id is
        /// returned. A null Address or City concatenates as an empty string.
        /// </summary>
        private static string GetLocationDescription(OrganizationLocation locationInAd)
        {
            var description = (locationInAd.Address + ", " + locationInAd.City).Trim().TrimEnd(',').TrimStart(',').Trim();
            if (!string.IsNullOrEmpty(description))
            {
                return description;
            }

            return locationInAd.LocationId;
        }

        /// <summary>
        /// Links a location that has no unit id. An existing unit whose display name equals the
        /// location id, ignoring case, is adopted without any API call; otherwise a unit is
        /// created. The description passed here is the untrimmed 'Address, City' concatenation.
        /// </summary>
        private void CreateAdministrativeUnitFirstTime(
            AadAdministrativeUnit[] allAdministrativeUnits,
            OrganizationLocationsEntity location,
            MicrosoftOnlineServicesProxy mos,
            string tenantId,
            OrganizationLocation locationInAd,
            ResultObject result)
        {
            var existingUnit = allAdministrativeUnits.FirstOrDefault(u => u.DisplayName.EqualsCI(location.LocationId));
            if (existingUnit != null)
            {
                location.AzureObjectId = new Guid(existingUnit.Id);
                return;
            }

            var adminUnit = mos.CreateAdministrativeUnit(tenantId, new AadAdministrativeUnit
            {
                DisplayName = location.LocationId,
                Description = locationInAd.Address + ", " + locationInAd.City
            });

            location.AzureObjectId = new Guid(adminUnit.Id);

            LogInfo(result, $"New Administrative unit was created '{adminUnit.DisplayName}'");
        }

        /// <summary>
        /// Extends the message with the second-level and then the first-level inner exception
        /// messages, appended directly, plus every inner message of an AggregateException joined by
        /// ' -&gt; '. The same text goes to the result's errors, to its info messages and to the
        /// task log.
        /// </summary>
        private void LogError(ResultObject result, string message, Exception e)
        {
            // Null-conditional access makes missing inner exceptions contribute nothing instead of
            // throwing.
            message = message + e?.InnerException?.InnerException?.Message + e?.InnerException?.Message;
            if (e is AggregateException aggregateException)
            {
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    message = message + " -> " + innerException.Message;
                }
            }

            result.AddError(message, e);
            result.InfoMessages.Add(message);
            _taskManager.WriteError(e, message);
        }

        /// <summary>
        /// Builds a map from unit id to member identifiers for every location row that has a unit
        /// id whose unit exists in this tenant. The location query has no organization filter; the
        /// match against the tenant's unit list limits the keys. Member lists are fetched one unit
        /// at a time. Keys must be unique, because ToDictionary throws on a repeated unit id.
        /// </summary>
        private Dictionary<string, string[]> GetAdministrativeUnitsWithUsers(AadAdministrativeUnit[] allAdministrativeUnits, MicrosoftOnlineServicesProxy mos, string tenantId)
        {
            using var db = _dbContextFactory.Create();

            // Only the id text is read from the database; after AsEnumerable the EqualsCI match
            // against the unit array and the member fetch run in memory.
            return db.OrganizationLocations
                .Where(l => l.AzureObjectId != null)
                .Select(l => l.AzureObjectId.Value.ToString("D"))
                .AsEnumerable()
                .Where(id => allAdministrativeUnits.Any(u => u.Id.EqualsCI(id)))
                .Select(id => new Tuple<string, string[]>(id, GetAdministrativeUnitUsers(mos, tenantId, id)))
                .ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }

        /// <summary>
        /// Places one user by comparing their stored location with unit membership. If the location
        /// has a unit and neither the user's object id nor principal name is among its members, the
        /// user is added. Then every other unit listing the user by either identifier is left. With
        /// no location, or a location without a unit id, the key stays empty, so the user leaves
        /// every unit that lists them.
        /// </summary>
        private void ProcessUserLocation(OrganizationUser user, Dictionary<string, string[]> administrativeUnitsWithUsers, AadAdministrativeUnit[] allAdministrativeUnits, MicrosoftOnlineServicesProxy mos, string tenantId, ResultObject result)
        {
            using var db = _dbContextFactory.Create();

            var locationAzureObjectId = db.OrganizationLocations
                .FirstOrDefault(l => l.Id == user.OrganizationLocationId)?.AzureObjectId;

            var locationIdUserBelong = string.Empty;

            if (locationAzureObjectId != null)
            {
                locationIdUserBelong = locationAzureObjectId.Value.ToString("D");

                // Indexing throws KeyNotFoundException when the location's unit is absent from the
                // tenant map; the caller catches it and logs the user.
                if (administrativeUnitsWithUsers[locationIdUserBelong].All(objectId => !objectId.EqualsCI(user.AzureObjectId) && !objectId.EqualsCI(user.UserPrincipalName)))
                {
                    mos.AddAdministrativeUnitMember(tenantId, locationIdUserBelong, user.UserPrincipalName, user.AzureObjectId);

                    var currentUnit = allAdministrativeUnits.FirstOrDefault(u => u.Id.EqualsCI(locationIdUserBelong));

                    LogInfo(result, $"User '{user.UserPrincipalName}' was added to Administrative Unit '{currentUnit?.DisplayName}'");
                }
            }

            // Example: a user whose location maps to unit U1 and who is listed in U1 and U2; the
            // add step does nothing and only U2 is left.
            var unitsToLeave = administrativeUnitsWithUsers
                .Where(pair => !pair.Key.EqualsCI(locationIdUserBelong))
                .Where(pair => pair.Value.Any(upn => upn.EqualsCI(user.UserPrincipalName) || upn.EqualsCI(user.AzureObjectId)))
                .Select(pair => pair.Key)
                .ToList();

            foreach (var locationId in unitsToLeave)
            {
                var administrativeUnit = allAdministrativeUnits.FirstOrDefault(u => u.Id.EqualsCI(locationId));

                mos.RemoveMemberFromAdministrativeUnit(tenantId, locationId, user.UserPrincipalName, user.AzureObjectId);

                LogInfo(result, $"User '{user.UserPrincipalName}' was removed from Administrative Unit '{administrativeUnit?.DisplayName}'");
            }
        }

        /// <summary>
        /// The result may be null, as in the single-user helpers; the message then only reaches the
        /// task log.
        /// </summary>
        private void LogInfo(ResultObject result, string message)
        {
            result?.InfoMessages.Add(message);
            _taskManager.Write(message);
        }

        /// <summary>
        /// Resolves the location by primary key and adds the user to its unit; a missing location,
        /// or one without a unit id, is a silent no-op.
        /// </summary>
        private void AddUserToAdministrativeUnit(OrganizationUser user, int? locationId, MicrosoftOnlineServicesProxy mos, string tenantId)
        {
            using var db = _dbContextFactory.Create();
            var location = db.OrganizationLocations.Find(locationId);
            if (location != null)
            {
                if (location.AzureObjectId != null)
                {
                    mos.AddAdministrativeUnitMember(tenantId, location.AzureObjectId.Value.ToString("D"), user.UserPrincipalName, user.AzureObjectId);
                    LogInfo(null, $"User '{user.UserPrincipalName}' was added to Administrative Unit '{location.LocationId}'");
                }
            }
        }

        /// <summary>
        /// Removes the user from the old location's unit. A business error whose code contains
        /// 'NotFound', ignoring case, means the user was not a member and is logged as info; any
        /// other error propagates to the caller.
        /// </summary>
        private void RemoveUserFromAdministrativeUnit(OrganizationUser user, int locationId, MicrosoftOnlineServicesProxy mos, string tenantId)
        {
            using var db = _dbContextFactory.Create();
            var location = db.OrganizationLocations.Find(locationId);

            if (location?.AzureObjectId == null)
            {
                return;
            }

            try
            {
                mos.RemoveMemberFromAdministrativeUnit(tenantId, location.AzureObjectId.Value.ToString("D", CultureInfo.InvariantCulture),
                    user.UserPrincipalName, user.AzureObjectId);

                LogInfo(null, $"User '{user.UserPrincipalName}' was removed from Administrative Unit '{location.LocationId}'");
            }
            catch (BusinessErrorException e) when(Array.Exists(e.Errors, error => error.Code.Contains("NotFound", StringComparison.InvariantCultureIgnoreCase)))
            {
                LogInfo(null, $"User '{user.UserPrincipalName}' was not found in Administrative Unit '{location.LocationId}'");
            }
        }

        /// <summary>
        /// True when the organization setting is on; otherwise the policy parameters for the
        /// security context's effective user decide.
        /// </summary>
        private bool SyncAdminUnitsEnabled(OrganizationO365Settings o365Settings)
        {
            var securityContextUserId = _securityContext.User.EffectiveUserId;

            return o365Settings.SyncAdministrativeUnits ||
                   AzurePolicyParameters.Inst(securityContextUserId, _userController.Value).SyncAdministrativeUnits;
        }

        /// <summary>
        /// Any failure reading a unit's members yields an empty array, so that unit looks
        /// memberless: users located there get an add call, and nobody is removed from it.
        /// </summary>
        private static string[] GetAdministrativeUnitUsers(MicrosoftOnlineServicesProxy mos, string tenantId, string id)
        {
            try
            {
                return mos.GetAdministrativeUnitUsers(tenantId, id);
            }
            catch
            {
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Lists security groups from the tenant that have no local counterpart. Remote groups are
        /// mapped to the local shape with spaces removed from the account name, so 'Sales Team'
        /// becomes 'SalesTeam'. A group is kept only if every already synced group differs from it
        /// both in account name, ignoring case, and in object id.
        /// </summary>
        public IList<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new ItemNotFoundException(OrganizationNotFound);

            // Get all synced groups
            var syncedGroups = _organizationController.Value.GetOrganizationSecurityGroupsPaged(itemId, "", "", null, 0, int.MaxValue, 0).PageItems;

            var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

            // Get groups from Azure
            return _microsoftOnlineServicesController.Value
                .GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId)
                .GetO365SecurityGroups(settings)
                .Select(g => new OrganizationSecurityGroup
                {
                    AccountName = g.AccountName.Replace(" ", "", StringComparison.InvariantCultureIgnoreCase),
                    DisplayName = g.DisplayName,
                    AzureObjectId = g.AzureObjectId,
                    Notes = g.Notes
                }).Where(group => Array.TrueForAll(syncedGroups, syncedGroup =>
                    !string.Equals(syncedGroup.AccountName, group.AccountName, StringComparison.CurrentCultureIgnoreCase) &&
                    syncedGroup.AzureObjectId != group.AzureObjectId)).ToList();
        }

        /// <summary>
        /// Creates a local security group for each selected remote group, then links it and copies
        /// its members. The quota check counts all requested groups; on failure Value is set to
        /// -3123 and nothing is created. A negative id from group creation becomes Value and stops
        /// the loop, leaving groups already created in place. Any exception sets Value to -3127.
        /// </summary>
        public IntResult ImportO365Groups(int itemId, IList<ExchangeAccount> importedGroups, int locationId)
        {
            ArgumentNullException.ThrowIfNull(importedGroups, nameof(importedGroups));

            var result = new IntResult { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "IMPORT_O365_GROUPS"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new ItemNotFoundException(OrganizationNotFound));
                        return result;
                    }

                    // Check groups quota
                    if (!CheckO365GroupQuota(itemId, importedGroups.Count))
                    {
                        result.Value = -3123;
                        return result;
                    }

                    var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // The proxy and settings are fetched once and shared by every group's member
                    // lookup.
                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId);

                    // Unsynced remote groups are fetched once; each imported group is matched
                    // against this list by account name.
                    var o365GroupsForImport = GetO365GroupsForImport(itemId);

                    foreach (var importedGroup in importedGroups)
                    {
                        // Create group
                        var groupId = _organizationController.Value.CreateSecurityGroup(itemId, importedGroup.DisplayName, null);
                        if (groupId < 0)
                        {
                            result.Value = groupId;
                            return result;
                        }

                        // Import group & its members
                        ImportO365GroupAndMembers(itemId, locationId, groupId, o365GroupsForImport, importedGroup, mos, settings);
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_GROUPS", ex);
                    result.Value = -3127;
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Marks the new account as synced first, then looks up the remote group with the same
        /// account name, ignoring case. Without a match, the account stays flagged but gets no
        /// object id or members. With a match, the object id is stored and each remote member is
        /// mapped by principal name to a local account. Members with no local account are skipped,
        /// and name, members, notes and location are saved in one call.
        /// </summary>
        private void ImportO365GroupAndMembers(int itemId, int locationId, int accountId, IEnumerable<OrganizationSecurityGroup> o365Groups, ExchangeAccount importedGroup, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings)
        {
            _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);

            var o365Group = o365Groups.FirstOrDefault(g => string.Equals(g.AccountName, importedGroup.AccountName, StringComparison.InvariantCultureIgnoreCase));
            if (o365Group == null)
            {
                return;
            }

            _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, o365Group.AzureObjectId);

            var members = new List<string>();

            var groupMembers = mos.GetO365GroupMembers(settings, o365Group.DisplayName);
            foreach (var o365groupMember in groupMembers)
            {
                var newMember = _organizationController.Value.GetAccountByUserPrincipalName(o365groupMember.UserPrincipalName);
                if (newMember != null)
                {
                    members.Add(newMember.AccountName);
                }
            }

            _organizationController.Value.SetSecurityGroupGeneralSettings(itemId, accountId, o365Group.DisplayName, members.ToArray(), o365Group.Notes, locationId);
        }

        /// <summary>
        /// An allocation of -1 means unlimited. Otherwise the current count plus the new groups
        /// must not exceed the allocation: 8 used, 10 allocated and 3 new give 11 &gt; 10, so
        /// false. Missing statistics also give false.
        /// </summary>
        public bool CheckO365GroupQuota(int itemId, int newGroupsCount = 1)
        {
            var stats = _organizationController.Value.OrganizationStatisticsSelectively(itemId, true, false, false);

            if (stats == null)
            {
                return false;
            }

            if (stats.AllocatedO365Groups == -1)
            {
                return true;
            }

            return (stats.O365Groups + newGroupsCount) <= stats.AllocatedO365Groups;
        }

        /// <summary>
        /// Reconciles addresses between the database and Exchange Online for synced mailbox
        /// accounts, all of them when accountId is 0 or just one. Local-only addresses are pushed
        /// to the mailbox, and remote-only addresses on a managed domain are added locally.
        /// Addresses in emailsForDelete are neither added locally nor kept remotely. Each account
        /// runs in its own try, so one failure is recorded and the next account continues.
        /// </summary>
        public ResultObject SynchronizeMailboxEmailAddresses(int itemId, int accountId = 0, List<string> emailsForDelete = null)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_MAILBOX_EMAILS"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    var packageContext = _packageController.Value.GetPackageContext(organization.PackageId, false);
                    // Organizations whose package context has no group keyed 'Exchange' are
                    // skipped with a successful result.
                    if (packageContext.Groups.All(g => g.Key != "Exchange"))
                    {
                        return result;
                    }

                    var dbAccounts = GetDbAccounts(organization);
                    _taskManager.Write($"accountId {accountId}");
                    // Accounts marked as wrong matches are excluded; the filter is lazy and runs
                    // as the foreach enumerates it.
                    var mailboxAccounts = dbAccounts
                        .Where(a => a.IsO365Account && !a.O365WrongAccount);
                    foreach (var account in mailboxAccounts)
                    {
                        if (accountId == 0 || account.AccountId == accountId)
                        {
                            try
                            {
                                account.WriteObject(_taskManager);
                                var localEmails = _exchangeServerController.Value.GetMailboxEmailAddresses(itemId, account.AccountId);
                                // An account with no local addresses is skipped, and so is one
                                // whose remote addresses cannot be read, because GetRemoteEmails
                                // returns an empty list on any failure.
                                if (!localEmails.Any())
                                {
                                    continue;
                                }

                                var remoteEmails = GetRemoteEmails(itemId, account);
                                if (!remoteEmails.Any())
                                {
                                    continue;
                                }

                                if (localEmails.Length != remoteEmails.Count ||
                                    !localEmails.All(l1 =>
                                        remoteEmails.Any(l2 => l2.EmailAddress.Equals(Smtp + l1.EmailAddress, StringComparison.InvariantCultureIgnoreCase))) ||
                                    !remoteEmails.All(l1 =>
                                        localEmails.Any(l2 => (Smtp + l2.EmailAddress).Equals(l1.EmailAddress, StringComparison.InvariantCultureIgnoreCase))))
                                {
                                    var localEmailAddresses = localEmails
                                        .Where(localEmail => remoteEmails.All(remoteEmail => !remoteEmail.EmailAddress.Equals(Smtp + localEmail.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))
                                        .Select(localEmail => new ExchangeOnlineEmailAddress { EmailAddress = Smtp + localEmail.EmailAddress, IsPrimary = localEmail.IsPrimary })
                                        .ToList();

                                    if (localEmailAddresses.Any())
                                    {
                                        var unionEmails = localEmailAddresses.Union(remoteEmails).ToList();
                                        UpdateRemoteEmails(itemId, account, unionEmails);
                                        remoteEmails = unionEmails;
                                    }

                                    // Domains are fetched here; the managed-type filter is
                                    // re-evaluated each time the address filter below enumerates
                                    // it.
                                    var managedDomains = _organizationController.Value.GetOrganizationDomains(itemId, true).Where(d =>
                                        d.MosDomainType == MosDomainTypes.Managed);

                                    var emailsForAdding = remoteEmails
                                        .Where(remoteEmail => localEmails.All(localEmail => !$"{Smtp}{localEmail.EmailAddress}".Equals(remoteEmail.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))
                                        .Where(address =>
                                        {
                                            var domain = address.EmailAddress.Split('@')[1];

                                            return managedDomains.Any(d => d.DomainName.Equals(domain, StringComparison.InvariantCultureIgnoreCase));
                                        })
                                        .ToList();

                                    foreach (var emailAddress in emailsForAdding)
                                    {
                                        // Addresses the caller is deleting are not re-added
                                        // locally, even when they are still remote.
                                        if (emailsForDelete != null && emailsForDelete.Any(emailForDelete => (Smtp + emailForDelete).Equals(emailAddress.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))
                                        {
                                            continue;
                                        }

                                        // ToLower turns a primary 'SMTP:' prefix into 'smtp:', so
                                        // the case-sensitive Replace strips it as well.
                                        var email = emailAddress.EmailAddress.ToLower().Replace(Smtp, "");

                                        // A stale local record of this alias on another account is removed first.
                                        ReconcileStaleLocalAlias(itemId, email);

                                        _exchangeServerController.Value.AddMailboxEmailAddress(itemId, account.AccountId, email, false, false);
                                        result.InfoMessages.Add($"'{account.UserPrincipalName}'. Added email Address '{emailAddress.EmailAddress}'");
                                    }
                                }

                                // The remote list is rewritten without the addresses being
                                // deleted. The remote list includes any addresses pushed by the
                                // union above.
                                if (emailsForDelete != null)
                                {
                                    var emailsForRemoving = remoteEmails
                                        .Where(remoteEmail => emailsForDelete.All(emailForDelete => !$"{Smtp}{emailForDelete}".Equals(remoteEmail.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))
                                        .ToList();

                                    UpdateRemoteEmails(itemId, account, emailsForRemoving);
                                }
                            }
                            catch (Exception e)
                            {
                                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_MAILBOX_EMAILS", e);
                                _taskManager.WriteError(e);
                            }
                        }
                    }

                    return result;
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_MAILBOX_EMAILS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Removes a local record of the alias held by an account whose live mailbox no longer
        /// carries it. Inconclusive lookups leave the record as it is.
        /// </summary>
        public bool ReconcileStaleLocalAlias(int itemId, string emailAddress)
        {
            // A blank address has no holder to look up, so the method returns false at once.
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }

            // Caps deletions per call. Each pass removes at most one holder's record, and the loop
            // repeats in case another account also holds the same address.
            const int maxReconciliationsPerCall = 5;

            var reconciled = false;
            for (var attempt = 0; attempt < maxReconciliationsPerCall; attempt++)
            {
                // Looks up whichever account still holds the address locally; a non-positive id
                // means none does, which ends the loop with the current outcome.
                var holderAccountId = _dataProvider.GetExchangeAccountIdByEmailAddress(emailAddress);
                if (holderAccountId <= 0)
                {
                    return reconciled;
                }

                var holder = _exchangeServerController.Value.GetAccount(itemId, holderAccountId, false);
                if (holder == null)
                {
                    return reconciled;
                }

                // Contacts and orphaned lists have no mailbox to probe, so their records are left
                // as they are.
                if (holder.AccountType == ExchangeAccountType.Contact
                    || holder.AccountType == ExchangeAccountType.OrphanedDistributionList)
                {
                    return reconciled;
                }

                // The probe uses the holder's primary address and falls back to its principal
                // name; with neither, nothing can be checked.
                var probeUpn = string.IsNullOrWhiteSpace(holder.PrimaryEmailAddress)
                    ? holder.UserPrincipalName
                    : holder.PrimaryEmailAddress;
                if (string.IsNullOrWhiteSpace(probeUpn))
                {
                    return reconciled;
                }

                List<ExchangeOnlineEmailAddress> liveAddresses;
                try
                {
                    liveAddresses = _exchangeOnlineController.Value.GetMailboxEmailAddress(itemId, probeUpn);
                }
                catch (Exception ex)
                {
                    // A failed lookup is treated as no answer: nothing more is deleted, and
                    // whatever was reconciled in earlier passes is reported.
                    _taskManager.WriteWarning($"ReconcileStaleLocalAlias: live lookup for '{probeUpn}' failed; leaving local alias '{emailAddress}' as-is. {ex.Message}");

                    return reconciled;
                }

                if (liveAddresses != null && liveAddresses.Any(r =>
                        !string.IsNullOrEmpty(r.EmailAddress)
                        && r.EmailAddress.Equals(Smtp + emailAddress, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // The live mailbox really carries this alias.
                    return reconciled;
                }

                // Reached only when the live mailbox lacks the alias. The local record is deleted,
                // and the loop then looks for a further holder.
                _dataProvider.DeleteExchangeAccountEmailAddress(holderAccountId, emailAddress);
                _taskManager.WriteWarning($"Removed stale local alias '{emailAddress}' from account '{probeUpn}' (AccountID={holderAccountId}); remote mailbox no longer carries this proxyAddress.");
                reconciled = true;
            }

            // After five deletions the method returns true even if yet another holder remains.
            return reconciled;
        }

        /// <summary>
        /// Makes every remote domain, either the given list or all tenant domains, exist locally as
        /// a hosting-space domain and an organization domain, and marks it managed. Domain
        /// comparisons ignore case. Cancellation is rethrown, and other errors are recorded in the
        /// result.
        /// </summary>
        public ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_DOMAINS"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);

                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    // An explicit list replaces the tenant query; the null check alone picks the
                    // source.
                    var remoteDomains = (domainsForImportOrNull ??
                                         _microsoftOnlineServicesController.Value
                                             .GetO365AllTenantDomains(itemId)
                                             .Select(d => d.Name))
                        .ToList();

                    var orgDomains = _organizationController.Value.GetOrganizationDomains(itemId, true);

                    var spaceDomains = _serverController.Value.GetDomains(org.PackageId, true);

                    // Lazy: evaluated against the space domains read once above, while the loop
                    // below provisions each missing name.
                    var missedSpaceDomains = remoteDomains.Where(remoteDomain => spaceDomains.TrueForAll(spaceDomain => !spaceDomain.DomainName.Equals(remoteDomain, StringComparison.OrdinalIgnoreCase)));

                    // Materialized now, before any additions, so it holds the names missing from
                    // the organization at the start of the run.
                    var missedDomains = remoteDomains.Where(remoteDomain => orgDomains.TrueForAll(orgDomain => !orgDomain.DomainName.Equals(remoteDomain, StringComparison.OrdinalIgnoreCase))).ToList();

                    foreach (var missedSpaceDomain in missedSpaceDomains)
                    {
                        _taskManager.InterruptionPoint();
                        _serverController.Value.AddDomainWithProvisioning(org.PackageId, missedSpaceDomain, DomainType.Domain, false, false, 0, 0, false, false, null, false, false, false, false, false, false, false, false, false, false);
                    }

                    foreach (var missedDomain in missedDomains)
                    {
                        _taskManager.InterruptionPoint();
                        // A domain already attached to any organization is not added again. It
                        // then appears in the refreshed list below only if that organization is
                        // this one.
                        if (_organizationController.Value.GetOrganizationDomainByDomain(missedDomain) == null)
                        {
                            var res = _organizationController.Value.AddOrganizationDomain(itemId, missedDomain);
                            // A negative result is reported with its error text, but the loop
                            // continues with the next domain.
                            var errorCode = BusinessErrorCodes.ToText(res);

                            result.InfoMessages.Add(res < 0
                                ? $"'{org.Name}'. Missed domain '{missedDomain}' cant be added. Error code = {errorCode}"
                                : $"'{org.Name}'. Missed domain '{missedDomain}' was added");
                        }
                    }

                    // Existing organization domains present remotely but not yet managed; the
                    // source is the list read before any additions.
                    var orgDomainsForChange = orgDomains.Where(orgDomain =>
                        remoteDomains.Exists(remoteDomain => remoteDomain.Equals(orgDomain.DomainName, StringComparison.OrdinalIgnoreCase))
                        && orgDomain.MosDomainType != MosDomainTypes.Managed).Select(d => d.DomainName);

                    // Re-read so that domains added above can be found by name in the loop below.
                    orgDomains = _organizationController.Value.GetOrganizationDomains(itemId, true);

                    // Example: remote 'a.com' newly added and 'b.com' already present but not
                    // managed both end up with their type changed to managed.
                    foreach (var orgDomain in missedDomains.Union(orgDomainsForChange))
                    {
                        _taskManager.InterruptionPoint();
                        var orgDomainForChange = orgDomains.Find(d => d.DomainName.Equals(orgDomain, StringComparison.OrdinalIgnoreCase));
                        if (orgDomainForChange != null)
                        {
                            _microsoftOnlineServicesController.Value.ChangeO365DomainType(itemId, orgDomainForChange.DomainId, MosDomainTypes.Managed);
                            result.InfoMessages.Add($"'{org.Name}'. Domain type for '{orgDomain}' was changed to {MosDomainTypes.Managed}");
                        }
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_DOMAINS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Aligns partner licence subscriptions with the organization's quotas. Active or suspended
        /// licence subscriptions from the statistics are grouped by offer chain, name chain and
        /// offer. For each non-external group, the offer quota decides whether a subscription is
        /// reported, has auto-renew switched off, or has its quantity set. At the end a flag
        /// records which quota mode the run used.
        /// </summary>
        public ResultObject FixO365SubscriptionsQuantity(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "FIX_O365_SUBSCRIPTION_ISSUES"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);

                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // Nothing is fixed for organizations without a tenant; the result stays
                    // successful and the flag at the end is not written.
                    if (o365Settings?.TenantId != null)
                    {
                        var mos = _microsoftOnlineServicesController.Value
                            .GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value
                                .GetMosServiceId(org.PackageId), itemId);

                        // The 'or' pattern binds before &&, so this reads (Active or Suspended)
                        // and unit type 'Licenses'.
                        var statisticsItems = _office365LicensesController.Value
                            .GetO365LicenseStatistics(itemId, true, false).Items
                            .Where(s => s.Status is "Active" or "Suspended" && s.UnitType == "Licenses").ToArray()
                            .Select(s => new { ids = s.OfferIdsChain, names = s.NameChain, offer = s.OfferId, item = s })
                            .GroupBy(s => new { s.ids, s.names, s.offer }, s => s.item)
                            .Select(g => new { g.Key.ids, g.Key.names, g.Key.offer, items = g.Select(item => item).ToArray() }).ToArray();

                        // External offers are skipped before any quota lookup.
                        foreach (var offerKey in statisticsItems)
                        {
                            if (new O365Offer(offerKey.offer).IsExternal)
                            {
                                continue;
                            }

                            try
                            {
                                var quota = _microsoftOnlineServicesController.Value
                                    .GetOfferQuota(itemId, offerKey.offer);

                                // Several subscriptions of one offer are only reported; each is
                                // still processed below.
                                if (offerKey.items.Length > 1)
                                {
                                    var ids = string.Join(",", offerKey.items.Select(s => s.Id).ToArray());
                                    result.InfoMessages.Add($"'{org.Name}'. {offerKey.items.Length} " +
                                                            $"the same active subscriptions exists. '{offerKey.names}' " +
                                                            $"offerId='{offerKey.offer}' " +
                                                            $"subscriptionIds='{ids}'");
                                }

                                // The assigned count is read from the group's first item, and the
                                // loop then applies it to subscriptions in descending ExpiredDate
                                // order.
                                var assignedValue = offerKey.items.First().Assigned;

                                foreach (var statisticsItem in offerKey.items.OrderByDescending(i => i.ExpiredDate))
                                {
                                    _taskManager.InterruptionPoint();

                                    // A missing quota counts as zero, which selects the orphan
                                    // branch below.
                                    var quotaAllocatedValue = quota?.QuotaAllocatedValue ?? 0;

                                    // Example: assigned 10, Total 12 and TotalPartner 5 give a raw
                                    // count of 7 and an expected count of 3.
                                    var rawC365Quantity = statisticsItem.Total - statisticsItem.TotalPartner;
                                    var expectedC365Quantity = assignedValue - rawC365Quantity;

                                    // Outside full-quota mode, a non-zero quota below the expected
                                    // count is only reported: with quota 2 and expected 3, nothing
                                    // changes.
                                    if (!o365Settings.FullQuotaSubscription && quotaAllocatedValue < expectedC365Quantity
                                    && quotaAllocatedValue != 0)
                                    {
                                        result.InfoMessages.Add($"'{org.Name}'. Number of licenses assigned " +
                                                                $"from the partner subscription {expectedC365Quantity} " +
                                                                $"can not be grate than Quota={quotaAllocatedValue}. " +
                                                                $"'{offerKey.names}' " +
                                                                $"offerId='{offerKey.offer}' " +
                                                                $"ExpirationDate='{statisticsItem.ExpiredDate}'");

                                        continue;
                                    }

                                    // A zero quota marks an orphan. Its message gets the red
                                    // prefix while cancellation is allowed today or later, and an
                                    // auto-renewing one goes to FixSubscriptionQuantity with
                                    // quantity 0.
                                    if (quotaAllocatedValue == 0)
                                    {
                                        result.InfoMessages.Add(
                                            $"{(statisticsItem.CancellationAllowedUntilDate >= DateTime.Today ? InfoMessagesLetter.RedInfoMessagePrefix : "")}'{org.Name}'. It is orphan Subscription, " +
                                            $"should not use in Panel (QuotaAllocatedValue == 0). " +
                                            $"'{offerKey.names}' " +
                                            $"offerId='{offerKey.offer}' " +
                                            $"ExpirationDate='{statisticsItem.ExpiredDate}' " +
                                            $"AutoRenewEnabled={statisticsItem.AutoRenewEnabled} " +
                                            $"Status={statisticsItem.Status}");

                                        if (statisticsItem.AutoRenewEnabled)
                                        {
                                            FixSubscriptionQuantity(statisticsItem, 0, mos, o365Settings, result, org, quotaAllocatedValue);
                                        }

                                        continue;
                                    }

                                    if (!o365Settings.FullQuotaSubscription)
                                    {
                                        // Partner quantity plus any scheduled reduction is
                                        // compared with the expected count; in the example 5 + 0
                                        // differs from 3, so the quantity is set to 3.
                                        var allAssignedQuantity = statisticsItem.TotalPartner + statisticsItem.ScheduledForReductionValue;

                                        if (expectedC365Quantity > 0 && allAssignedQuantity != expectedC365Quantity)
                                        {
                                            FixSubscriptionQuantity(statisticsItem, expectedC365Quantity, mos, o365Settings, result, org, quotaAllocatedValue);
                                        }

                                        // Only the first subscription in the loop uses the
                                        // assigned count. Later ones compute minus their raw
                                        // count: Total 4 with TotalPartner 4 gives 0, which is not
                                        // positive, so nothing changes.
                                        assignedValue = 0;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in one offer group is recorded, and the next group
                                // continues.
                                result.AddError($"Error of fixing subscription quantity. '{offerKey.names}'", ex);
                            }
                        }

                        // Stored as true after a run not in full-quota mode and as false after a
                        // run in it.
                        if (!o365Settings.FullQuotaSubscription)
                        {
                            _microsoftOnlineServicesController.Value.SetFullQuotaSubscriptionsExecute(itemId, true);
                        }
                        else
                        {
                            _microsoftOnlineServicesController.Value.SetFullQuotaSubscriptionsExecute(itemId, false);
                        }
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_FIX_O365_SUBSCRIPTION_ISSUES", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Turns off auto-renew on partner-side subscriptions that have no quota in the
        /// organization. Organizations without settings, without a tenant, or with an external
        /// tenant are skipped. Each selected subscription is converted to a statistics item and
        /// passed to FixSubscriptionQuantity with quantity 0 and quota 0, which takes its
        /// disable-and-wait branch.
        /// </summary>
        public ResultObject DisableAutoRenewForSubscriptionsWithoutQuota(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (var t = _taskManager.StartTask(MicrosoftOnlineServices, "DISABLE_AUTORENEW_WITHOUT_QUOTA"))
            {
                try
                {
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // One pattern covers missing settings, a null tenant id and an external
                    // tenant.
                    if (o365Settings is null or { TenantId: null } or { IsExternalTenantBool: true })
                    {
                        return result;
                    }

                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    var mos = _microsoftOnlineServicesController.Value
                        .GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value
                            .GetMosServiceId(org.PackageId), itemId);

                    // Subscriptions are read from the partner side using the organization's
                    // settings.
                    var subscriptions = mos.GetMosSubscriptionsSimplify(o365Settings);

                    var stats = _organizationController.Value
                        .OrganizationStatisticsSelectively(itemId, false, true, false);

                    var offers = _microsoftOnlineServicesController.Value.GetO365Offers();

                    // Quota is looked up in the statistics fetched above, and unit type in the
                    // offer list fetched once, both through callbacks.
                    var subscriptionsWorthRenewing = SelectSubscriptionsWithoutQuota(subscriptions,
                        offerId => _microsoftOnlineServicesController.Value.GetOfferQuota(stats, offerId),
                        offerId => OfferUnitType(offers, offerId));

                    foreach (var mosSubscription in subscriptionsWorthRenewing)
                    {
                        _taskManager.InterruptionPoint();

                        // Only the fields that FixSubscriptionQuantity and its messages read are
                        // filled. The friendly name is preferred over the name chain, and the end
                        // date is written as yyyy-MM-dd.
                        var statisticsItem = new O365LicenseStatisticsItem
                        {
                            Id = mosSubscription.Id.ToString("D", CultureInfo.InvariantCulture),
                            OfferId = mosSubscription.OfferId,
                            NameChain = mosSubscription.FriendlyName ?? mosSubscription.NameChain,
                            ExpiredDate = mosSubscription.EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                            AutoRenewEnabled = mosSubscription.AutoRenewEnabled,
                            Total = mosSubscription.QuantityOrigin
                        };

                        result.InfoMessages.Add($"'{org.Name}'. Subscription without quota found by the Partner Center " +
                                                $"check (QuotaAllocatedValue == 0). '{statisticsItem.NameChain}' " +
                                                $"offerId='{statisticsItem.OfferId}' " +
                                                $"ExpirationDate='{statisticsItem.ExpiredDate}' " +
                                                $"AutoRenewEnabled={statisticsItem.AutoRenewEnabled} " +
                                                $"Status={mosSubscription.State}");

                        FixSubscriptionQuantity(statisticsItem, 0, mos, o365Settings, result, org, 0);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_DISABLE_AUTORENEW_WITHOUT_QUOTA", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Active, auto-renewing new-commerce licence subscriptions whose offer has no allocated quota.
        /// </summary>
        internal static MosSubscription[] SelectSubscriptionsWithoutQuota(IEnumerable<MosSubscription> subscriptions,
            Func<string, QuotaValueInfo> getOfferQuota, Func<string, string> getOfferUnitType)
        {
            // Each filter drops a subscription that is not active or enabled, is not
            // auto-renewing, has no offer id, is not new-commerce, or is external. Also dropped
            // are unit types other than 'Licenses', including an unknown offer whose type is null,
            // and any quota above zero.
            return subscriptions
                .Where(s => s.State is MosSubscriptionState.Active or MosSubscriptionState.Enabled)
                .Where(s => s.AutoRenewEnabled)
                .Where(s => !string.IsNullOrEmpty(s.OfferId)
                            && O365Offer.OfferIdIsNewCommerce(s.OfferId)
                            && !new O365Offer(s.OfferId).IsExternal)
                .Where(s => getOfferUnitType(s.OfferId) == "Licenses")
                .Where(s => (getOfferQuota(s.OfferId)?.QuotaAllocatedValue ?? 0) == 0)
                .ToArray();
        }

        /// <summary>
        /// The offer's unit type from already-fetched offer rows.
        /// </summary>
        internal static string OfferUnitType(IEnumerable<O365Offer> offers, string offerId)
        {
            // Offer ids match ignoring case. An unknown offer gives null, and a known offer with
            // an empty unit type counts as 'Licenses'.
            var offer = offers.FirstOrDefault(o => o.OfferId.EqualsCI(offerId));
            return offer == null ? null : !string.IsNullOrEmpty(offer.UnitType) ? offer.UnitType
                                          : "Licenses";
        }

        /// <summary>
        /// Applies one of three outcomes. A positive quantity within a positive quota is set with
        /// auto-renew enabled. A zero-quota auto-renewing subscription is set to quantity 1 with
        /// auto-renew disabled, polled until it disappears or stops renewing, and the outcome is
        /// reported. Other cases, such as a quantity above the quota or an always-full-quota offer,
        /// add only a message or nothing.
        /// </summary>
        private void FixSubscriptionQuantity(O365LicenseStatisticsItem statisticsItem, int quantity,
            MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings,
            ResultObject result, Organization org, int quotaAllocatedValue)
        {
            if (new O365Offer(statisticsItem.OfferId).IsExternal)
            {
                return;
            }

            var subscriptionMessage = $"Subscription '{statisticsItem.NameChain}' " +
                                      $"expiredDate='{statisticsItem.ExpiredDate}' " +
                                      $"offerId='{statisticsItem.OfferId}' " +
                                      $"id='{statisticsItem.Id}' " +
                                      $"allocatedQuota={quotaAllocatedValue} " +
                                      $"AutoRenewEnabled={statisticsItem.AutoRenewEnabled}";

            // Example: quantity 3 with quota 20 takes this branch.
            if (quantity > 0 && quotaAllocatedValue > 0 && quantity <= quotaAllocatedValue)
            {
                _subscriptionQuantityService.SetQuantity(mos, o365Settings, org.Id,
                    statisticsItem.OfferId, statisticsItem.Id, quantity, SubscriptionStateAction.EnableAutoRenew, quotaAllocatedValue);

                result.InfoMessages.Add($"'{org.Name}'. {subscriptionMessage}. " +
                                        $"Quantity changing from {statisticsItem.Total} to {quantity} " +
                                        $"was scheduled or made.");

                return;
            }

            if (quantity <= quotaAllocatedValue)
            {
                // Offers flagged as always using the full quota are left alone while they still
                // have a quota.
                if (_microsoftOnlineServicesController.Value
                    .GetO365Offer(statisticsItem.OfferId, false).AlwaysFullQuota && quotaAllocatedValue > 0)
                {
                    result.InfoMessages.Add($"'{org.Name}'. {subscriptionMessage}. " +
                                            $"Was missed because AlwaysFullQuota.");

                    return;
                }

                if (quotaAllocatedValue == 0 && statisticsItem.AutoRenewEnabled)
                {
                    // Quantity 1 and a quota argument of Math.Max(0, 1) = 1 are passed along with
                    // the disable-auto-renew action.
                    _subscriptionQuantityService.SetQuantity(mos, o365Settings, org.Id,
                        statisticsItem.OfferId, statisticsItem.Id, 1, SubscriptionStateAction.DisableAutoRenew,
                        Math.Max(quotaAllocatedValue, 1));

                    var s = WaitTillSubscriptionDeletedOrDeactivated(mos, o365Settings, statisticsItem.OfferId);

                    // The poll returns the offer's first subscription, or null when none is
                    // listed. Null is reported as deleted, a non-renewing subscription as
                    // deactivated, and a still-renewing one gets the red-prefixed message.
                    if (s != null && !s.AutoRenewEnabled)
                    {
                        // Rewrites the flag in the already built message text so that it shows the
                        // new state.
                        subscriptionMessage = subscriptionMessage.Replace("AutoRenewEnabled=True", "AutoRenewEnabled=False");
                        result.InfoMessages.Add($"'{org.Name}'. {subscriptionMessage}. " +
                                                $"Subscription was deactivated.");

                        return;
                    }

                    if (s == null)
                    {
                        subscriptionMessage = subscriptionMessage.Replace("AutoRenewEnabled=True", "");
                        result.InfoMessages.Add($"'{org.Name}'. {subscriptionMessage}. " +
                                                $"Subscription was deleted.");

                        return;
                    }

                    result.InfoMessages.Add($"{InfoMessagesLetter.RedInfoMessagePrefix}'{org.Name}'. {subscriptionMessage}. " +
                                            $"Subscription was not deactivated or deleted.");
                }
            }
        }

        /// <summary>
        /// Polls the offer's subscriptions until the first is gone, stops auto-renewing, or the
        /// time budget runs out. The budget is 1920 * 7500 = 14,400,000 ms (four hours) when the
        /// top task has a schedule id, and 40 * 7500 = 300,000 ms (five minutes) otherwise. Waits
        /// double from 2 s up to 60 s, giving 2, 4, 8, 16, 32, 60, 60 seconds, and at least one
        /// wait always happens.
        /// </summary>
        private MosSubscription WaitTillSubscriptionDeletedOrDeactivated(MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings, string offerId)
        {
            var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId, false);
            var maxWaitMsec = (_taskManager.TopTask.ScheduleId > 0 ? 1920 : 40) * 7500L;
            _taskManager.WriteParameter("maxWaitMs", maxWaitMsec);
            var watch = global::System.Diagnostics.Stopwatch.StartNew();
            var delayMs = 2000;

            MosSubscription mosSubscription;

            // It takes time to make a subscription inactive.
            do
            {
                Thread.Sleep(delayMs);
                delayMs = Math.Min(delayMs * 2, 60000);
                // Only the first subscription returned for the offer is checked.
                mosSubscription = mos.GetMosSubscriptions(o365Settings, offer).FirstOrDefault();
                if (mosSubscription != null && mosSubscription.AutoRenewEnabled)
                {
                    _taskManager.Write($"Subscription AutoRenewEnabled: {mosSubscription.AutoRenewEnabled}. Waiting...");
                }
            }
            while (watch.ElapsedMilliseconds < maxWaitMsec && mosSubscription != null && mosSubscription.AutoRenewEnabled);

            // A timeout only writes a warning; the still-renewing subscription is returned so the
            // caller can report it.
            if (mosSubscription != null && mosSubscription.AutoRenewEnabled)
            {
                var errorMessage = $"'{mosSubscription.FriendlyName}'/{mosSubscription.OfferId} " +
                                   $"Was not deleted or deactivated. Try again later. ";

                _taskManager.WriteWarning(errorMessage);
            }

            return mosSubscription;
        }

        public List<InactiveOrganizationUsers> GetMissingO365Users(bool forAdmin)
        {
            // For each organization, lists the users returned by the import query, annotated with
            // their licences.
            return GetMissingUsers(forAdmin, GetMissingO365UsersForOrg);
        }

        public List<InactiveOrganizationUsers> GetMissingADUsers(bool forAdmin)
        {
            // For each organization, lists locally synced users that have no remote account
            // matching by principal name or object id.
            return GetMissingUsers(forAdmin, GetMissingADUsersForOrg);
        }

        /// <summary>
        /// Walks the organizations of the top task's package. An organization needs a tenant; for
        /// the admin report it must also not be excluded from that report, and otherwise it needs
        /// missing-user notifications enabled. Inactive or missing packages are skipped with a log
        /// line. Any exception while building an organization's list skips it silently, and only
        /// organizations with at least one listed user are returned.
        /// </summary>
        public List<InactiveOrganizationUsers> GetMissingUsers(bool forAdmin, Func<Organization, InactiveOrganizationUsers, OrganizationO365Settings, InactiveOrganizationUsers> getMissingUsersForOrg)
        {
            var organizations = _organizationController.Value.GetOrganizations(_taskManager.TopTask.PackageId, true);

            var result = new List<InactiveOrganizationUsers>();

            foreach (var org in organizations)
            {
                _taskManager.InterruptionPoint();
                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                if (organizationSettings.TenantId != null && (forAdmin || organizationSettings.EnableMissingUsersNotifications) && (!forAdmin || !organizationSettings.ExcludeFromServerAdminReport))
                {
                    var pkg = _packageController.Value.GetPackage(org.PackageId);
                    if (pkg?.StatusId != (int)PackageStatus.Active)
                    {
                        // The package status is logged by name, and a null package is reported as
                        // 'not found'.
                        var status = pkg == null ? "not found" : ((PackageStatus)pkg.StatusId).ToString();
                        _taskManager.Write($"Skipping org '{org.Name}' — hosting space {org.PackageId} is {status}.");
                        continue;
                    }

                    InactiveOrganizationUsers inactiveUsers;
                    try
                    {
                        inactiveUsers = new InactiveOrganizationUsers
                        {
                            OrganizationId = org.Id,
                            OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id),
                            InactiveUsers = new List<OrganizationUserExtra>(),
                            MailTo = organizationSettings.EmailAddressesToNotify
                        };

                        inactiveUsers = getMissingUsersForOrg(org, inactiveUsers, organizationSettings);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    if (inactiveUsers.InactiveUsers.Any())
                    {
                        result.Add(inactiveUsers);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Pushes a mobile phone number to the user's directory object; accounts not synced to
        /// Microsoft 365 return success without any remote call.
        /// </summary>
        public ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_AZURE_USER_MOBILEPHONE"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                    result.IsSuccess = true;
                    if (!account.IsO365Account)
                    {
                        return result;
                    }

                    var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    _microsoftOnlineServicesController.Value
                        .GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId)
                        .SyncUserMobilePhone(settings, account.UserPrincipalName, account.AzureObjectId, mobilePhone);
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_AZURE_USER_MOBILEPHONE", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Runs the per-user sync with error logging on and collects (principal name, message)
        /// pairs for each account, where a null message means success. An interruption point is
        /// checked before each account.
        /// </summary>
        public List<Tuple<string, string>> SetUsersSynchronizationWithO365(int itemId, int[] accountIds, bool syncStatus)
        {
            var result = new List<Tuple<string, string>>();
            foreach (var accountId in accountIds)
            {
                _taskManager.InterruptionPoint();
                var user = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
                result.AddRange(SetUserSynchronizationWithO365WithExtras(itemId, syncStatus, accountId, user));
            }

            return result;
        }

        /// <summary>
        /// Turns one sync result into messages. A negative Value yields the error codes joined
        /// after an empty seed, so codes A and B give ', A, B'. A failed result gets the same list
        /// behind a fixed hint pointing to the audit log. On success a null-message entry is added;
        /// syncing then sends the new-user email unless Value is 101 and syncs licences, and
        /// unsyncing a user whose password was not synced clears their reset state.
        /// </summary>
        public List<Tuple<string, string>> SetUserSynchronizationWithO365WithExtras(int itemId, bool syncStatus, int accountId, OrganizationUser user)
        {
            var errors = new List<Tuple<string, string>>();
            try
            {
                var result = SetUserSynchronizationWithO365(itemId, accountId, syncStatus, false, false, true, false);
                if (result.Value < 0)
                {
                    var error = result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "";
                    errors.Add(new Tuple<string, string>(user.UserPrincipalName, error));
                    return errors;
                }

                if (!result.IsSuccess)
                {
                    var error = result.ErrorCodes.Aggregate("Sync/unsync user error. Look audit log for details. ", (s, s1) => s + ", " + s1) ?? "";
                    errors.Add(new Tuple<string, string>(user.UserPrincipalName, error ?? ""));
                    return errors;
                }

                errors.Add(new Tuple<string, string>(user.UserPrincipalName, null));

                if (syncStatus)
                {
                    if (result.Value != 101)
                    {
                        try
                        {
                            _organizationController.Value.SendNewO365UserEmail(itemId, accountId, true);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            // Example: 'Outer ---> Inner\r\nDetail' splits into three parts, so
                            // 'Detail' becomes the message; with two parts or fewer, the full
                            // message is used.
                            var parts = e.Message.Split(new[] { "--->", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            errors.Add(parts.Length > 2
                                ? new Tuple<string, string>(user.UserPrincipalName, "Email notification error. " + parts[2])
                                : new Tuple<string, string>(user.UserPrincipalName, "Email notification error. " + e.Message));
                        }
                    }

                    _office365LicensesController.Value.SyncUserO365Licenses(itemId, accountId, false, null);
                }
                else if (!user.IsO365PasswordSynced)
                {
                    _organizationController.Value.RemoveAccountPasswordResetState(accountId, false);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                errors.Add(new Tuple<string, string>(user.UserPrincipalName, e.Message));
            }

            return errors;
        }

        /// <summary>
        /// Queues a one-time scheduled task instead of syncing inline. The pending flag in the
        /// organization settings is checked and then set before the task is created, so a second
        /// request made while it is set gets -2201 and no task. Account ids travel as a JSON array
        /// such as [12,15], together with the direction, the initiator's email and the item id.
        /// </summary>
        public int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus)
        {
            var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (settings.BatchSyncUsersWithO365Pending)
            {
                return -2201;
            }

            settings.BatchSyncUsersWithO365Pending = true;
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

            var action = syncStatus ? "Sync" : "Unsync";
            var org = _organizationController.Value.GetOrganization(itemId, false);

            return _schedulerController.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_SYNC_USERS_WITH_O365",
                $"{action} Users with O365. Organization '{org.Name}'",
                new[]
                {
                    new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "SYNC_STATUS", ParameterValue = syncStatus.ToString() },
                    new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "ACCOUNT_IDS_SERIALIZED", ParameterValue = JsonConvert.SerializeObject(accountIds) },
                    new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "INITIATOR_EMAIL", ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId).Email },
                    new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Number, ParameterId = "ITEM_ID", ParameterValue = itemId.ToString() }
                },
                int.MaxValue, 60);
        }

        /// <summary>
        /// Syncs or unsyncs one user with the tenant and updates the local flags. With logError
        /// false, failures come back as null instead of a result with errors. Restore mode only
        /// brings a deleted user back from the recycle bin. It throws on quota, domain or identity
        /// problems, and it rethrows failures that happen before the restore succeeded.
        /// </summary>
        public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus, bool leaveUserInO365 = false, bool deleteUser = false, bool logError = true, bool restoreFromRecycleBinOnly = false)
        {
            var result = new IntResult { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_USER_WITH_O365"))
            {
                var restored = false;
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId, false);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return logError ? result : null;
                    }

                    // The account comes from the online-services controller, including its manager
                    // reference.
                    var user = _microsoftOnlineServicesController.Value.GetAccount(itemId, accountId);
                    // The manager account is read so that its principal name and object id can be
                    // set on the created user.
                    var manager = user.Manager == null ? null : _exchangeServerController.Value.GetAccount(itemId, user.Manager.AccountId, false);

                    // Nothing changes when the user is already in the requested state, and an
                    // already synced user gets Value 101. Restore mode always proceeds.
                    if (syncStatus == user.IsO365Account && !restoreFromRecycleBinOnly)
                    {
                        if (syncStatus)
                        {
                            result.Value = 101;
                        }

                        return logError ? result : null;
                    }

                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
                    var azureObjectId = string.Empty;

                    if (syncStatus)
                    {
                        // Quota for one more user is checked first; outside restore mode, a full
                        // quota returns Value -3109 with IsSuccess false.
                        if (!_microsoftOnlineServicesController.Value.CheckO365UserQuota(itemId, 1, false))
                        {
                            if (restoreFromRecycleBinOnly)
                            {
                                throw new InvalidOperationException("The organization's Microsoft 365 users quota is reached.");
                            }

                            result.IsSuccess = false;
                            result.Value = -3109;
                            return logError ? result : null;
                        }

                        // A negative code rejects a principal name whose domain the controller
                        // does not accept as the organization's Microsoft 365 domain, and the code
                        // becomes the result Value.
                        var domainCode = _microsoftOnlineServicesController.Value.IsAccountUseO365DomainCode(itemId, user.UserPrincipalName);
                        if (domainCode < 0)
                        {
                            if (restoreFromRecycleBinOnly)
                            {
                                throw new InvalidOperationException($"The domain of '{user.UserPrincipalName}' is not a Microsoft 365 " +
                                                                    $"domain of the organization (error {domainCode}).");
                            }

                            result.Value = domainCode;
                            return logError ? result : null;
                        }

                        var passwordNeverExpires = false;
                        // Extra data supplies the password-never-expires flag and the location.
                        // When it is null, the flag stays false and the unit step is skipped.
                        var userExtra = _organizationController.Value.GetUserGeneralSettingsWithExtraData(itemId, accountId, false);
                        if (userExtra != null)
                        {
                            passwordNeverExpires = userExtra.PasswordNeverExpires;
                        }

                        var createResult = restoreFromRecycleBinOnly
                            ? mos.RestoreO365UserFromRecycleBin(settings, user.UserPrincipalName, user.AzureObjectId)
                            : mos.CreateO365User(settings, user.UserPrincipalName, user.AzureObjectId, org.DistinguishedName,
                                manager?.UserPrincipalName, manager?.AzureObjectId, passwordNeverExpires, userExtra);

                        if (restoreFromRecycleBinOnly)
                        {
                            // Requires the restored object to be the deleted user: its id must
                            // equal the stored id, ignoring case.
                            if (!string.Equals(createResult?.AzureObjectId, user.AzureObjectId, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new InvalidOperationException($"Microsoft 365 returned object '{createResult?.AzureObjectId}' instead of the " +
                                                                    $"deleted user '{user.AzureObjectId}'.");
                            }

                            // From here on, the restore-specific catch filter no longer applies,
                            // because the user exists in the tenant again.
                            restored = true;
                        }

                        result = createResult.Result;
                        azureObjectId = createResult.AzureObjectId;

                        if (!result.IsSuccess)
                        {
                            if (logError)
                            {
                                _taskManager.WriteError($"CreateOrCheckO365User error: {result.Value}, {result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1)}");
                                // After logging, a failed create becomes null, and the check below
                                // then returns null.
                                result = null;
                            }
                        }
                        else if (userExtra != null && userExtra.OrganizationLocationId > 0)
                        {
                            // A successful create also places the user in their location's unit
                            // through the public wrapper, so that step runs as its own task.
                            AddUserToAdministrativeUnit(userExtra, userExtra.OrganizationLocationId.Value);
                        }
                    }
                    else
                    {
                        try
                        {
                            // Licences are removed before the user. With leaveUserInO365 the
                            // directory user stays, and the initial successful result is kept.
                            _microsoftOnlineServicesController.Value.DeleteAllUserO365Licenses(itemId, accountId, leaveUserInO365, deleteUser);
                            if (!leaveUserInO365)
                            {
                                _taskManager.Write($"Removing O365 user '{user.UserPrincipalName}'");
                                // The removal result replaces the initial result and decides
                                // whether the local flags change.
                                result = mos.RemoveO365User(settings, user.UserPrincipalName, user.AzureObjectId);
                                _taskManager.Write($"Removing O365 user result: {result.IsSuccess}");

                                if (!result.IsSuccess && logError)
                                {
                                    _taskManager.WriteWarning($"RemoveO365User error: {result.Value}, {result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1)}");
                                    result = null;
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            if (logError)
                            {
                                _taskManager.WriteError(e);
                                result = null;
                            }
                        }
                    }

                    // Local flags change only when the remote step succeeded; otherwise null is
                    // returned.
                    if (result != null && result.IsSuccess)
                    {
                        _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, syncStatus);

                        if (syncStatus)
                        {
                            // Stores the object id returned by creation; in restore mode it equals
                            // the stored id.
                            _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);

                            // A creation result with Value 101 also marks the password as synced.
                            if (result.Value == 101)
                            {
                                _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                            }

                            var securityGroups = Array.Empty<ExchangeAccount>();
                            try
                            {
                                // Group memberships are replayed to the tenant. A not-found error
                                // while reading them is logged, and membership is left to a later
                                // sync.
                                securityGroups = _organizationController.Value.GetSecurityGroupsByMemberFast(itemId, accountId, true) ?? Array.Empty<ExchangeAccount>();
                            }
                            catch (Exception e) when (e.Message.ContainsCI("ObjectNotFound"))
                            {
                                _taskManager.Write(string.Concat($"Warning: Could not retrieve security groups for account {accountId} — AD object not yet replicated. ",
                                    "Group memberships will be synced on the next scheduled sync."));
                            }

                            foreach (var group in securityGroups)
                            {
                                _taskManager.InterruptionPoint();
                                _microsoftOnlineServicesController.Value.AddUserToGroup(itemId, group.AccountId, accountId);
                            }

                            // Each conditional-access and identity-protection setting is reapplied
                            // for the newly synced user in turn.
                            _organizationController.Value.UpdateEnforceMFAConditionalAccessForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateBlockLegacyAuthenticationAccessForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(itemId, user.AccountId);
                        }
                        else
                        {
                            // Unsyncing always clears the password-synced flag.
                            _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, false);
                        }

                        var auditAction = (syncStatus ? "Sync" : "Unsync") + " with Azure AD";
                        // The audit entry records 'Sync with Azure AD' or 'Unsync with Azure AD'
                        // against the account id.
                        _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.User, accountId.ToString(CultureInfo.InvariantCulture), ObjectAuditLogActionType.Update, auditAction);
                    }
                    else
                    {
                        return null;
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e) when (restoreFromRecycleBinOnly && !restored)
                {
                    // Failures in restore mode before the user came back are logged and rethrown
                    // so the caller sees them; later failures fall to the general catch.
                    _taskManager.WriteError(e, "Restore of the deleted Microsoft 365 user failed");
                    throw;
                }
                catch (Exception e)
                {
                    if (logError)
                    {
                        result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_WITH_O365", e);
                        _taskManager.WriteError(e);
                    }
                }
                finally
                {
                    // Turns an unsuccessful result into null when errors are not logged, for paths
                    // that end at the final return. A value already returned from inside the try
                    // is not affected by this assignment.
                    if (result != null && !result.IsSuccess && !logError)
                    {
                        result = null;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Switches off auto-renew on every non-Azure subscription of the organization, keeping its
        /// current quantity with a floor of 1: QuantityOrigin 0 becomes 1, and 5 stays 5. The first
        /// failure is logged with the item id and rethrown, so later subscriptions are not
        /// processed.
        /// </summary>
        public void DeactivateAllSubscriptions(int itemId)
        {
            try
            {
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

                var subscriptions = _office365LicensesController.Value.GetMosSubscriptionsSimplify(itemId, true)
                    .Where(s => !O365Offer.IsAzureOffer(s.OfferId));

                foreach (var subscription in subscriptions)
                {
                    _taskManager.Write($"Deactivating subscription id='{subscription.Id}' offerId='{subscription.OfferId}'");
                    var quantity = Math.Max(subscription.QuantityOrigin, 1);
                    _subscriptionQuantityService.SetQuantity(mos, settings, itemId, subscription.OfferId,
                        subscription.Id.ToString("D", CultureInfo.InvariantCulture), quantity, SubscriptionStateAction.DisableAutoRenew, quantity);
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error all subscriptions deactivate operation. ItemId={itemId}");
                throw;
            }
        }

        /// <summary>
        /// Copies the listed users into a minimal user shape, adds licence notes, and appends them
        /// to the report.
        /// </summary>
        private InactiveOrganizationUsers GetMissingO365UsersForOrg(Organization org, InactiveOrganizationUsers inactiveUsers, OrganizationO365Settings organizationSettings)
        {
            var users = _microsoftOnlineServicesController.Value.GetO365UsersForImportSimplify(org.Id)
                .Select(u => new OrganizationUser
                {
                    DisplayName = u.DisplayName,
                    UserPrincipalName = u.UserPrincipalName,
                    Country = u.Country,
                    AzureObjectId = u.AzureObjectId
                })
                .ToArray();

            var usersWithLicenses = AddLicensesInfoToUsers(org, organizationSettings, users);

            inactiveUsers.InactiveUsers.AddRange(usersWithLicenses);

            return inactiveUsers;
        }

        /// <summary>
        /// Fills Notes with each user's licences as 'Name OfferId' pairs separated by '; '. For
        /// example 'E3 123; E5 456; ' trims to 'E3 123; E5 456', and a user with no licences gets
        /// 'Unlicensed'. The account named in the settings Username, matched ignoring case, is
        /// skipped and gets no notes.
        /// </summary>
        private List<OrganizationUserExtra> AddLicensesInfoToUsers(Organization org, OrganizationO365Settings organizationSettings, OrganizationUser[] organizationUsers)
        {
            foreach (var user in organizationUsers)
            {
                if (!string.Equals(user.UserPrincipalName, organizationSettings.Username, StringComparison.CurrentCultureIgnoreCase))
                {
                    var licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(org.Id, user.UserPrincipalName, user.AzureObjectId);

                    user.Notes = licenses.Length != 0
                        ? licenses.Aggregate("", (s, license) => s + license.Name + " " + license.OfferId + "; ").Trim().TrimEnd(';')
                        : "Unlicensed";
                }
            }

            return organizationUsers.Select(u => new OrganizationUserExtra
            {
                AzureObjectId = u.AzureObjectId,
                UserPrincipalName = u.UserPrincipalName,
                DisplayName = u.DisplayName,
                Country = u.Country,
                Notes = u.Notes
            }).ToList();
        }

        /// <summary>
        /// A panel user counts as missing only when no remote user matches either its principal
        /// name or its object id, both compared ignoring case.
        /// </summary>
        private InactiveOrganizationUsers GetMissingADUsersForOrg(Organization org, InactiveOrganizationUsers inactiveUsers, OrganizationO365Settings organizationSettings)
        {
            var usersFromPanel = _organizationController.Value.GetOrganizationO365Users(org.Id);

            var serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId, org.Id);

            var remoteO365Users = mos.GetAllO365OrgUsers(organizationSettings);

            var missingUsers = usersFromPanel
                .Where(localUser => remoteO365Users.All(remoteUser =>
                    !remoteUser.UserPrincipalName.Equals(localUser.UserPrincipalName, StringComparison.OrdinalIgnoreCase) &&
                    !remoteUser.AzureObjectId.Equals(localUser.AzureObjectId, StringComparison.OrdinalIgnoreCase)))
                .ToArray();

            inactiveUsers.InactiveUsers.AddRange(missingUsers.Select(u => new OrganizationUserExtra
            {
                AzureObjectId = u.AzureObjectId,
                UserPrincipalName = u.UserPrincipalName,
                DisplayName = u.DisplayName,
                Country = u.Country
            }).ToList());

            return inactiveUsers;
        }

        /// <summary>
        /// Writes the whole address list to the mailbox. On failure a warning names the user, and
        /// the exception goes up to the per-account catch.
        /// </summary>
        private void UpdateRemoteEmails(int itemId, OrganizationUser account, List<ExchangeOnlineEmailAddress> emailAddresses)
        {
            try
            {
                _exchangeOnlineController.Value.SaveMailBoxAddresses(itemId, account.UserPrincipalName, emailAddresses, account.AccountId);
            }
            catch (Exception)
            {
                _taskManager.WriteWarning($"Saving mailbox addresses failed for '{account.UserPrincipalName}'");
                throw;
            }
        }

        /// <summary>
        /// Any error yields an empty list, which makes the caller skip the account. Only SMTP
        /// proxies are kept, and the ToLower check accepts both 'SMTP:' primaries and 'smtp:'
        /// aliases.
        /// </summary>
        private List<ExchangeOnlineEmailAddress> GetRemoteEmails(int itemId, OrganizationUser account)
        {
            var result = new List<ExchangeOnlineEmailAddress>();
            try
            {
                result = _exchangeOnlineController.Value.GetMailboxEmailAddress(itemId, account.UserPrincipalName)
                    .Where(address => address.EmailAddress.ToLower().StartsWith(Smtp)).ToList();
            }
            catch (Exception)
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Reads the organization's user, shared, mailbox, room and equipment accounts in one
        /// unpaged call. The type filter is passed as a comma-separated list of enum values, and
        /// the rows come from the second table of the returned data set.
        /// </summary>
        private List<OrganizationUser> GetDbAccounts(Organization organization)
        {
            var context = $"{(int)ExchangeAccountType.User}, {(int)ExchangeAccountType.SharedMailbox}, " +
                $"{(int)ExchangeAccountType.Mailbox}, {(int)ExchangeAccountType.RoomMailbox}, {(int)ExchangeAccountType.EquipmentMailbox}";

            var ds = _dataProvider.GetExchangeAccountsPaged(_securityContext.User.UserId, organization.Id, context, null, null, null, 0, int.MaxValue, false, -1, 0);

            var users = new List<OrganizationUser>();
            ObjectUtils.FillCollectionFromDataView(users, ds.Tables[1].DefaultView);

            return users;
        }

        /// <summary>
        /// Copies the Exchange Online addresses of each online mailbox-type account into the
        /// database and reports accounts whose remote primary differs from the stored one. With
        /// syncUnmatchedPrimaryEmails, the stored primary is replaced. Organizations without an
        /// online service id are skipped.
        /// </summary>
        public ResultObject SynchronizeO365MailboxEmailAddressesForShedulerTask(int itemId, bool syncUnmatchedPrimaryEmails)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_O365_MAILBOX_EMAILS"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    // A package without an online service id has nothing to sync, and the result
                    // stays successful.
                    if (_exchangeOnlineController.Value.GetMosServiceId(organization.PackageId) <= 0)
                    {
                        return result;
                    }

                    // Accounts flagged as wrong matches are left out before the loop.
                    var accounts = _exchangeOnlineController.Value.GetExchangeOnlineAccounts(organization.Id, "").Where(x => !x.O365WrongAccount).ToList();

                    _taskManager.Write($"Sync EMail Addresses. Org'{organization.Name}' has {accounts.Count} accounts");

                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

                    foreach (var account in accounts)
                    {
                        // Exchange Online users/groups/shared/resource mailboxes
                        if (!ShouldSyncEmailAddresses(account.AccountType))
                        {
                            continue;
                        }

                        SyncEmailAddressesForAccount(itemId, account, result, syncUnmatchedPrimaryEmails, mos, settings);
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_MAILBOX_EMAILS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Shared filter that decides which account types take part in address sync.
        /// </summary>
        public static bool ShouldSyncEmailAddresses(ExchangeAccountType accountType)
        {
            return ExchangeAccountTypeExtensions.IsOnlineMailboxType(accountType);
        }

        private void SyncEmailAddressesForAccount(
            int itemId,
            ExchangeAccount account,
            ResultObject result,
            bool syncUnmatchedPrimaryEmails,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings)
        {
            _taskManager.InterruptionPoint();

            try
            {
                // An empty reply leaves the account untouched.
                var remoteAccount = _exchangeOnlineController.Value.GetMailboxEmailAddress(itemId, account.UserPrincipalName);

                if (remoteAccount.Count == 0)
                {
                    return;
                }

                // The remote list is saved before the primary check, so stored aliases are
                // refreshed even when the primaries differ.
                _exchangeOnlineController.Value.SaveAccountEmailAddressesToDB(account.AccountId, remoteAccount);

                var remotePrimaryEmail = remoteAccount.Find(x => x.IsPrimary);
                if (remotePrimaryEmail == null)
                {
                    return;
                }

                if (remotePrimaryEmail.EmailAddress.EndsWith(account.PrimaryEmailAddress, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                var message = $"'{account.UserPrincipalName}' has unmatched primary emails. Remote/localDb: " +
                                $"'{remotePrimaryEmail.EmailAddress}'/'{account.PrimaryEmailAddress}'";

                _taskManager.Write(message);
                result.InfoMessages.Add(message);

                if (!syncUnmatchedPrimaryEmails)
                {
                    return;
                }

                SyncPrimaryEmailAddress(itemId, account, remotePrimaryEmail, result);
            }
            catch (Exception e)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_MAILBOX_EMAILS", e);
                _taskManager.WriteError(e, account.UserPrincipalName);
            }
        }

        private void SyncPrimaryEmailAddress(int itemId, ExchangeAccount account,
            ExchangeOnlineEmailAddress remotePrimaryEmail, ResultObject result)
        {
            var emailAddress = remotePrimaryEmail.EmailAddress.Replace(Smtp, "", StringComparison.InvariantCultureIgnoreCase);
            _dataProvider.UpdateExchangeAccountPrimaryEmailAddress(account.AccountId, emailAddress);

            _microsoftOnlineServicesController.Value.SetExternalEmail(itemId, account.AccountId, account.UserPrincipalName, emailAddress);

            var message = $"'{account.UserPrincipalName}' unmatched primary emails was fixed. New primary email: " +
                          $"'{emailAddress}'";

            _taskManager.Write(message);
            result.InfoMessages.Add(message);
        }

        /// <summary>
        /// Refreshes local records of every Exchange Online distribution group that has an alias. A
        /// missing record, or one of orphaned type, is replaced by a new distribution-list account,
        /// addresses are saved, and older records claiming the same aliases are removed. Each
        /// group's failure is recorded, and the loop continues.
        /// </summary>
        public ResultObject SynchronizeO365DistributionListsForShedulerTask(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_O365_DISTRIBUTION_LISTS"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    if (_exchangeOnlineController.Value.GetMosServiceId(organization.PackageId) <= 0)
                    {
                        return result;
                    }

                    // All distribution groups are read in one page of size int.MaxValue.
                    var dbDlist = _exchangeOnlineController.Value
                        .GetExchangeOnlineDistributionGroups(organization.Id, null, null, null, 0, int.MaxValue)
                        .Items;

                    _taskManager.Write($"Sync DLists. Organization '{organization.Name}' has {dbDlist.Count} distribution groups");

                    // Groups without an alias are skipped, because the alias is the fallback
                    // identifier for the remote address lookup.
                    foreach (var d in dbDlist.Where(g => g.Alias != null))
                    {
                        SyncDistributionList(itemId, organization, d, result);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_DISTRIBUTION_LISTS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        private void SyncDistributionList(int itemId, Organization org,
            ExchangeOnlineDistributionGroupTableItem d, ResultObject result)
        {
            try
            {
                // The distinguished name identifies the group when present; otherwise the alias is
                // used.
                var remoteDlAddresses = _exchangeOnlineController.Value
                    .GetDistributionGroupEmailAddresses(org.Id,
                        string.IsNullOrEmpty(d.DistinguishedName) ? d.Alias : d.DistinguishedName);

                var dlAccount = _exchangeOnlineController.Value.GetExchangeAccountByUpn(org.Id, d.EmailAddress);
                int dlId;
                // An existing record of orphaned type is not reused; a new account is created
                // instead.
                if (dlAccount != null && dlAccount.AccountType != ExchangeAccountType.OrphanedDistributionList)
                {
                    dlId = dlAccount.AccountId;
                    _exchangeOnlineController.Value.SaveAccountEmailAddressesToDB(dlAccount.AccountId, remoteDlAddresses);
                }
                else
                {
                    // The account name is built from the group's name by the organization
                    // controller and is used both as account name and as principal name.
                    var upn = _organizationController.Value.BuildAccountNameEx(org, d.Name, null);

                    dlId = _exchangeOnlineController.Value.AddAccountToDB(itemId, ExchangeAccountType.DistributionList, upn, d.DisplayName,
                        d.EmailAddress, false, MailboxManagerActions.None, upn, null, 0, null, null, null);

                    _exchangeOnlineController.Value.SaveAccountEmailAddressesToDB(dlId, remoteDlAddresses);
                }

                // Only aliases are checked for stale holders, and the matched or new record dlId
                // is excluded from deletion.
                foreach (var address in remoteDlAddresses.Where(x => !x.IsPrimary))
                {
                    string sanitized = address.EmailAddress.Trim().Replace(Smtp, "", StringComparison.InvariantCultureIgnoreCase);
                    // Remove the same recipient's older records under its previous
                    // names, so several records cannot claim the one recipient.
                    foreach (var stale in _exchangeOnlineController.Value.DeleteStaleDistributionListRecords(org.Id, sanitized, dlId))
                    {
                        _taskManager.Write($"DList '{d.DisplayName}': removed the older record '{stale.DisplayName}' " +
                                           $"registered under '{sanitized}'");
                    }
                }
            }
            catch (Exception e)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_DISTRIBUTION_LISTS", e);
                _taskManager.WriteError(e, d.EmailAddress + " " + d.DisplayName);
            }
        }

        /// <summary>
        /// Creates or refreshes a local dynamic distribution-list account for each Exchange Online
        /// dynamic group with a non-empty id.
        /// </summary>
        public ResultObject SynchronizeO365DynamicDistributionListsForSchedulerTask(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_O365_DYNAMIC_DISTRIBUTION_LISTS"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    if (_exchangeOnlineController.Value.GetMosServiceId(organization.PackageId) <= 0)
                    {
                        return result;
                    }

                    var listFromExchange = _exchangeOnlineController.Value
                        .GetExchangeOnlineDynamicDistributionGroups(itemId);

                    _taskManager.Write($"Sync Dynamic Distribution Lists. Organization '{organization.Name}' has {listFromExchange.Count} lists in Exchange Online");

                    // Groups with an empty GUID are skipped, since they have no id to match by.
                    foreach (var group in listFromExchange.Where(g => g.Id != Guid.Empty))
                    {
                        SyncDynamicDistributionList(itemId, result, group);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    result.AddError("SYNCHRONIZE_O365_DYNAMIC_DISTRIBUTION_LISTS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Matches by object id in its default GUID text form. On a match, display name and primary
        /// address are overwritten only when either differs. Otherwise an account is created and
        /// the object id is stored on it.
        /// </summary>
        private void SyncDynamicDistributionList(int itemId, ResultObject result, ExchangeOnlineDynamicDistributionGroup group)
        {
            try
            {
                var groupObjectId = group.Id.ToString();
                var account = _exchangeServerController.Value.GetAccountByAzureObjectId(groupObjectId);
                if (account != null)
                {
                    if (account.DisplayName != group.DisplayName || account.PrimaryEmailAddress != group.PrimaryEmailAddress)
                    {
                        account.DisplayName = group.DisplayName;
                        account.PrimaryEmailAddress = group.PrimaryEmailAddress;

                        _exchangeServerController.Value.UpdateAccount(account);
                    }

                    return;
                }

                var organization = _organizationController.Value.GetOrganization(itemId);
                var name = _organizationController.Value.BuildAccountNameEx(organization, group.Name, null);
                var accountId = _exchangeOnlineController.Value.AddAccountToDB(itemId, ExchangeAccountType.DynamicDistributionList,
                    name, group.DisplayName, group.PrimaryEmailAddress, false, MailboxManagerActions.None, name, null, 0, null, null, null);

                // The stored object id is what later runs match this account by.
                _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, groupObjectId);
            }
            catch (Exception e)
            {
                result.AddError("SYNCHRONIZE_O365_DYNAMIC_DISTRIBUTION_LISTS", e);
                _taskManager.WriteError(e, $"{group.Id} {group.DisplayName}");
            }
        }

        /// <summary>
        /// Creates local accounts for Microsoft 365 groups from the directory that have a mail
        /// nickname; groups without one are ignored.
        /// </summary>
        public ResultObject SynchronizeO365Microsoft365GroupsForSchedulerTask(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_O365_M365_GROUPS"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    if (_exchangeOnlineController.Value.GetMosServiceId(organization.PackageId) <= 0)
                    {
                        return result;
                    }

                    var groupsFromAzure = _microsoftOnlineServicesController.Value
                        .GetAllMicrosoft365GroupsFromAzure(itemId);

                    _taskManager.Write($"Sync M365 Groups. Organization '{organization.Name}' has {groupsFromAzure.Length} groups in Azure");

                    foreach (var group in groupsFromAzure.Where(g => !string.IsNullOrEmpty(g.MailNickname)))
                    {
                        SyncMicrosoft365Group(itemId, result, group);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    result.AddError("SYNCHRONIZE_O365_M365_GROUPS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        private void SyncMicrosoft365Group(int itemId, ResultObject result, Microsoft365Group group)
        {
            try
            {
                // A true return ends the work for this group. On false, a new account is created
                // from nickname, display name and mail, and the group's object id is stored.
                var changed = _microsoftOnlineServicesController.Value.RefreshMicrosoft365GroupAccount(group);
                if (changed)
                {
                    return;
                }

                var accountId = _exchangeOnlineController.Value.AddAccountToDB(itemId, ExchangeAccountType.Microsoft365Group,
                    group.MailNickname, group.DisplayName, group.Mail, false, MailboxManagerActions.None, group.MailNickname, null, 0, null, null, null);

                // The object id is stored so that the orphan cleanup can match the group against
                // the directory.
                _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, group.ObjectId);
            }
            catch (Exception e)
            {
                result.AddError("SYNCHRONIZE_O365_M365_GROUPS", e);
                _taskManager.WriteError(e, group.ObjectId + " " + group.DisplayName);
            }
        }

        /// <summary>
        /// Deletes local dynamic lists whose object id no longer appears among the Exchange Online
        /// dynamic groups. Lists without an object id are kept, and ids compare ignoring case. An
        /// empty remote reply leaves no ids to match, so every local list with an object id is then
        /// deleted.
        /// </summary>
        public ResultObject RemoveOrphanedDynamicDistributionLists(int itemId)
        {
            return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "REMOVE_ORPHANED_DYNAMIC_DISTRIBUTION_LISTS", result =>
            {
                try
                {
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    if (o365Settings.TenantId == null)
                    {
                        return result;
                    }

                    var localLists = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.DynamicDistributionList, false);
                    // A HashSet with OrdinalIgnoreCase gives constant-time lookups that ignore
                    // letter case in the GUID text.
                    var remoteIds = new HashSet<string>(
                        _exchangeOnlineController.Value.GetExchangeOnlineDynamicDistributionGroups(itemId)
                            .Select(g => g.Id.ToString())
                            .Where(id => !string.IsNullOrEmpty(id)),
                        StringComparer.OrdinalIgnoreCase);

                    foreach (var list in localLists)
                    {
                        // A list with no stored object id is never treated as orphaned.
                        if (string.IsNullOrEmpty(list.AzureObjectId) || remoteIds.Contains(list.AzureObjectId))
                        {
                            continue;
                        }

                        // Deleted through the data provider, and each deletion is written to the
                        // task log.
                        _dataProvider.DeleteExchangeAccount(itemId, list.AccountId);
                        _taskManager.Write($"Removed orphaned Dynamic Distribution List '{list.DisplayName}'");
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var message = $"RemoveOrphanedDynamicDistributionLists error. ItemId = {itemId}, {e.Message}";
                    LogError(result, message, e);

                    return result;
                }
            });
        }

        /// <summary>
        /// Same pattern for Microsoft 365 groups, with remote ids read from the directory. Groups
        /// without a stored id are kept, and an empty remote reply removes every local group that
        /// has one.
        /// </summary>
        public ResultObject RemoveOrphanedMicrosoft365Groups(int itemId)
        {
            return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "REMOVE_ORPHANED_M365_GROUPS", result =>
            {
                try
                {
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    if (o365Settings.TenantId == null)
                    {
                        return result;
                    }

                    var localGroups = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.Microsoft365Group, false);
                    var remoteIds = new HashSet<string>(
                        _microsoftOnlineServicesController.Value.GetAllMicrosoft365GroupsFromAzure(itemId)
                            .Select(g => g.ObjectId)
                            .Where(id => !string.IsNullOrEmpty(id)),
                        StringComparer.OrdinalIgnoreCase);

                    foreach (var group in localGroups)
                    {
                        if (string.IsNullOrEmpty(group.AzureObjectId) || remoteIds.Contains(group.AzureObjectId))
                        {
                            continue;
                        }

                        _dataProvider.DeleteExchangeAccount(itemId, group.AccountId);
                        _taskManager.Write($"Removed orphaned M365 Group '{group.DisplayName}'");
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var message = $"RemoveOrphanedMicrosoft365Groups error. ItemId = {itemId}, {e.Message}";
                    LogError(result, message, e);

                    return result;
                }
            });
        }
    }
}
