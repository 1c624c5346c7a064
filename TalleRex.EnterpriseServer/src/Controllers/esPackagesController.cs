/*
 * Serves hosting plans, hosting add-ons, packages (spaces), package add-ons, package items,
 * quotas, search, summary letters and bandwidth and diskspace reports as HTTP POST actions for
 * authenticated callers. Almost every action forwards its arguments unchanged to the injected
 * IPackageController and returns that result as-is; only CreateUserWizard goes to
 * IUserCreationWizard instead. Access is declared per action with Access or UnrestrictedAccess
 * attributes and per parameter with attributes such as UserId, PackageId, OrgItemId and GroupName.
 * Four plan-id actions also call SecurityContext.CheckAccessToHostingPlan in code before reading.
 * The controller holds no state of its own beyond the services given to its constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Wiazards;

namespace TalleRex.EnterpriseServer.Controllers
{
    using Extensions = TalleRex.EnterpriseServer.Base.Extensions;
    /// <summary>
    /// The route template maps each action to esPackages/ActionName, because the [controller] token
    /// drops the Controller suffix, so renaming a public method changes its URL for every client.
    /// [Authorize] applies to all actions, on top of the Access or UnrestrictedAccess attribute
    /// each action also carries.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esPackagesController : ControllerBase
    {
        /// <summary>
        /// The four services are set once in the constructor and only read afterwards, so one
        /// controller instance can serve its actions in any order without carrying data from one
        /// call to the next.
        /// </summary>
        private readonly IPackageController _packageController;
        private readonly IUserCreationWizard _userCreationWizard;
        /// <summary>
        /// Used directly only by GetHostingPlanContext, GetPlanQuotaUsage, GetHostingAddOnCustomers
        /// and GetHostingPlanCustomers, which receive a plain planId with no parameter attribute
        /// and call CheckAccessToHostingPlan themselves.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly ISystemController _systemController;

        /// <summary>
        /// Dependency injection supplies all four services; the constructor only stores them and
        /// does no work of its own, so building the controller cannot fail because of package data.
        /// </summary>
        public esPackagesController(IPackageController packageController, IUserCreationWizard userCreationWizard, SecurityContext securityContext, ISystemController systemController)
        {
            _packageController = packageController;
            _userCreationWizard = userCreationWizard;
            _securityContext = securityContext;
            _systemController = systemController;
        }

        /// <summary>
        /// Returns the hosting plans for userId as a DataSet. GetHostingPlansArray takes the same
        /// three arguments and the same Server read permission but returns typed HostingPlanInfo
        /// objects. inheritableByReseller is nullable, so callers can leave it out as well as pass
        /// true or false.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public DataSet GetHostingPlans([UserId] int userId, bool? inheritableByReseller, bool importAll)
        {
            return _packageController.GetHostingPlans(userId, inheritableByReseller, importAll);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public HostingPlanInfo[] GetHostingPlansArray([UserId] int userId, bool? inheritableByReseller, bool importAll)
        {
            return _packageController.GetHostingPlansArray(userId, inheritableByReseller, importAll);
        }

        /// <summary>
        /// Takes the same argument shape as GetHostingPlans but is guarded by the HostingAddons
        /// permission rather than Server, so a caller may be allowed to list add-ons without being
        /// allowed to list plans, or the other way round.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Read)]
        public DataSet GetHostingAddons([UserId] int userId, bool? inheritableByReseller, bool importAll)
        {
            return _packageController.GetHostingAddons(userId, inheritableByReseller, importAll);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Read)]
        public async Task<HostingAddonInfo[]> GetHostingAddonsArray([UserId] int userId, bool? inheritableByReseller, bool importAll)
        {
            // The awaited task's result is returned unchanged; the async wrapper adds no handling
            // of its own, so any exception from the package controller reaches the caller.
            return await _packageController.GetHostingAddonsArray(userId, inheritableByReseller, importAll);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Read)]
        public async Task<bool> HasAvailableInheritableAddons([UserId] int userId)
        {
            return await _packageController.HasAvailableInheritableAddons(userId);
        }

        /// <summary>
        /// Asks whether adding quantity units of addonId to packageId would pass a quota limit, and
        /// returns the package controller's boolean directly without changing anything.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public async Task<bool> AddonExceedsQuota([PackageId(false)] int packageId, int addonId, int quantity)
        {
            return await _packageController.AddonExceedsQuota(packageId, addonId, quantity);
        }

        /// <summary>
        /// Unlike the plan-id actions further down, the plan check here is attached declaratively:
        /// the Access attribute names CheckAccessToHostingPlanByUser as its checker type, and
        /// planId carries the HostingPlanIdHelper attribute.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read, typeof(CheckAccessToHostingPlanByUser))]
        public HostingPlanInfo GetHostingPlan([HostingPlanIdHelper] int planId)
        {
            return _packageController.GetHostingPlan(planId);
        }

        /// <summary>
        /// The UnrestrictedAccess note limits the result to the plan id, plan name and server id of
        /// the package; if PackagePlanSummary ever gains more fields, that note and the access
        /// model here need to be reviewed together.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only the plan id, plan name and server id of the caller's own package")]
        [AiExposed]
        public PackagePlanSummary GetPackagePlanSummary([PackageId(false)] int packageId)
        {
            return _packageController.GetPackagePlanSummary(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read, typeof(CheckAccessToHostingPlanByUser))]
        public int GetHostingPlanPackageId([HostingPlanIdHelper] int planId)
        {
            return _packageController.GetHostingPlanPackageId(planId);
        }

        /// <summary>
        /// Paging and search are handled by the package controller. pageSize and pageIndex pick the
        /// page, searchInput and searchColumn filter it, and isO365Addon is passed through
        /// unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public async Task<PagedData<DataSetQuotaValue>> GetHostingPlanOffers([PackageId(false)] int packageId, int planId, int serverId, bool isO365Addon, int pageSize, int pageIndex, string searchInput, string searchColumn)
        {
            return await _packageController.GetHostingPlanOffers(packageId, planId, serverId, isO365Addon, pageSize, pageIndex, searchInput, searchColumn);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public async Task<List<DataSetQuotaGroup>> GetHostingPlanQuotasWithoutOffers([PackageId(false)] int packageId, int planId, int serverId)
        {
            return await _packageController.GetHostingPlanQuotasWithoutOffers(packageId, planId, serverId);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public async Task<List<HostingPlanQuotaInfo>> GetSelectedHostingPlanOffers([PackageId(false)] int packageId, int planId, int serverId)
        {
            return await _packageController.GetSelectedHostingPlanOffers(packageId, planId, serverId);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public DataSet GetHostingPlanQuotas([PackageId(false)] int packageId, int planId, int serverId)
        {
            return _packageController.GetHostingPlanQuotas(packageId, planId, serverId);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        [AiExposed]
        public HostingPlanContext GetHostingPlanContext(int planId)
        {
            // The access check on planId is made in code before any plan data is read. Keep it
            // first: moving the fetch above it would load the context before the plan id has been
            // checked.
            _securityContext.CheckAccessToHostingPlan(planId);
            return _packageController.GetHostingPlanContext(planId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public List<HostingPlanInfo> GetUserAvailableHostingPlans([UserId] int userId, int ownerId)
        {
            return _packageController.GetUserAvailableHostingPlans(userId, ownerId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Read)]
        public List<HostingPlanInfo> GetUserAvailableHostingAddons([UserId] int userId)
        {
            return _packageController.GetUserAvailableHostingAddons(userId);
        }

        /// <summary>
        /// Returns the int produced by the package controller for the new plan. The whole
        /// HostingPlanInfo from the request is passed on as received.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Insert)]
        public int AddHostingPlan(HostingPlanInfo plan)
        {
            return _packageController.AddHostingPlan(plan);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Update)]
        public PackageResult UpdateHostingPlan(HostingPlanInfo plan)
        {
            return _packageController.UpdateHostingPlan(plan);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Delete)]
        public int DeleteHostingPlan(int planId)
        {
            return _packageController.DeleteHostingPlan(planId);
        }

        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        [AiExposed]
        public bool CheckResourceGroupExistsInHostigPlans(string groupName)
        {
            // The action name is spelled CheckResourceGroupExistsInHostigPlans while the backing
            // method is spelled correctly. The action name is part of the route, so changing it
            // changes the URL.
            return _packageController.CheckResourceGroupExistsInHostingPlans(groupName);
        }

        /// <summary>
        /// The add-on create, update and delete actions call the same AddHostingPlan,
        /// UpdateHostingPlan and DeleteHostingPlan methods as the plan actions. Only the required
        /// permission differs (HostingAddons instead of Server), so changes to those backing
        /// methods affect both plans and add-ons.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Insert)]
        public int AddHostingAddon(HostingPlanInfo plan)
        {
            return _packageController.AddHostingPlan(plan);
        }

        [HttpPost]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Update)]
        public PackageResult UpdateHostingAddon(HostingPlanInfo plan)
        {
            return _packageController.UpdateHostingPlan(plan);
        }

        [HttpPost]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Delete)]
        public int DeleteHostingAddon(int planId)
        {
            return _packageController.DeleteHostingPlan(planId);
        }

        [HttpPost]
        [Access(PeerPerm.UserSummaryInformation, RoleAccessType.Read)]
        [AiExposed("Hosting packages (control panel) — Returns all hosting packages (spaces) owned by the specified user. Use this to enumerate all packages/subscriptions belonging to a reseller or customer.")]
        public List<PackageInfo> GetPackages([UserId] int userId)
        {
            // The AiExposed text describes the result as all packages owned by userId. The list is
            // returned exactly as the package controller builds it.
            return _packageController.GetPackages(userId);
        }

        [HttpPost]
        [AiExposed]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only package Ids")]
        public List<int> GetPackageIdsNoRecurse([UserId] int userId)
        {
            // Returns only package ids, which is the reason given for UnrestrictedAccess; the
            // NoRecurse name of the backing method is kept as it stands.
            return _packageController.GetPackageIdsNoRecurse(userId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public DataSet GetNestedPackagesSummary([PackageId(false)] int packageId)
        {
            return _packageController.GetNestedPackagesSummary(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetRawPackages([UserId] int userId)
        {
            return _packageController.GetRawPackages(userId);
        }

        /// <summary>
        /// Two Access attributes are stacked, and only the PackagesSummaryInformation one is
        /// limited to Standalone account types. startDateTime is nullable, so callers can leave it
        /// out.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read, AccountTypes = PeerPermContext.Standalone)]
        [Access(PeerPerm.LogResellerPanelAuditLog_P2P, RoleAccessType.Read)]
        [AiExposed]
        public async Task<bool> GetPackageAddonsHistoryExistsForTicket(string ticketId, DateTime? startDateTime)
        {
            return await _packageController.GetPackageAddonsHistoryExistsForTicket(ticketId, startDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet SearchServiceItemsPaged([UserId] int userId, int itemTypeId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _packageController.SearchServiceItemsPaged(userId, itemTypeId, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public DataSet GetSearchObject([UserId] int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows, string colType, string fullType)
        {
            // Shares GetSearchObject with GetSearchObjectQuickFind. This paged version passes the
            // caller's startRow and false as the last argument.
            return _packageController.GetSearchObject(userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows, colType, fullType, false);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public DataSet GetTextSearchObject([UserId] int userId, string filterValue)
        {
            return _packageController.GetTextSearchObject(userId, filterValue);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public DataSet GetSearchObjectQuickFind([UserId] int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int maximumRows, string colType, string fullType)
        {
            // The quick-find variant fixes startRow at 0 and passes true as the final flag, so it
            // always asks for the first rows: with maximumRows 10 it requests rows starting at 0
            // and capped at 10, and callers cannot page further through it.
            return _packageController.GetSearchObject(userId, filterColumn, filterValue, statusId, roleId, sortColumn, 0, maximumRows, colType, fullType, true);
        }

        /// <summary>
        /// The mixed-case parameter names are the names request fields are bound by, so renaming
        /// any of them (for example PagedStored or FilterColumns) changes what clients must send.
        /// OrgID, packageId and UserID carry the access attributes; the rest are passed on
        /// unchecked.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public DataSet GetSearchTableByColumns(string PagedStored, string FilterValue, int MaximumRows, bool Recursive, int PoolID, int ServerID, int StatusID, int PlanID, [OrgItemId] int OrgID, string ItemTypeName, string GroupName, [PackageId(false)] int packageId, string VPSType, int RoleID, [UserId] int UserID, string FilterColumns)
        {
            return _packageController.GetSearchTableByColumns(PagedStored, FilterValue, MaximumRows, Recursive, PoolID, ServerID, StatusID, PlanID, OrgID, ItemTypeName, GroupName, packageId, VPSType, RoleID, UserID, FilterColumns);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetPackagesPaged([UserId] int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _packageController.GetPackagesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public DataSet GetNestedPackagesPaged([PackageId(false)] int packageId, string filterColumn, string filterValue, int statusId, int planId, int serverId, string sortColumn, int startRow, int maximumRows)
        {
            return _packageController.GetNestedPackagesPaged(packageId, filterColumn, filterValue, statusId, planId, serverId, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public List<PackageInfo> GetPackagePackages([PackageId(false)] int packageId)
        {
            // Passes true as the second argument, so this action always uses that mode of
            // GetPackagePackages; callers have no way to choose the other one.
            return _packageController.GetPackagePackages(packageId, true);
        }

        [HttpPost]
        [AiExposed]
        [UnrestrictedAccess("Access is checked by GroupName attribute")]
        public int GetPackageServiceId([PackageId(false)] int packageId, [GroupName] string groupName)
        {
            // Same backing call as GetPackageServiceIdByQuotaGroup. This one is guarded through
            // the GroupName attribute on groupName under UnrestrictedAccess, while the other uses
            // a PackagesSummaryInformation read permission with a plain groupName.
            return _packageController.GetPackageServiceId(packageId, groupName);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public int GetPackageServiceIdByQuotaGroup([PackageId(false)] int packageId, string groupName)
        {
            return _packageController.GetPackageServiceId(packageId, groupName);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public List<int> GetPackageServiceIds([PackageId(false)] int packageId, string groupName)
        {
            return _packageController.GetPackageServiceIds(packageId, groupName);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public int[] GetPackageServiceIdsAsCluster([PackageId(false)] int packageId, string groupName)
        {
            // GetAllPackageServiceIdsOfServer returns a sequence that ToArray copies into an int
            // array. An empty sequence gives an empty array rather than null.
            return _packageController.GetAllPackageServiceIdsOfServer(packageId, groupName).ToArray();
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public int[] GetAllPackageServiceIdsDynamic([PackageId(false)] int packageId, string groupName)
        {
            // Same shape as GetPackageServiceIdsAsCluster but backed by
            // GetAllPackageServiceIdsDynamic; the result is copied to an array with ToArray in the
            // same way.
            return _packageController.GetAllPackageServiceIdsDynamic(packageId, groupName).ToArray();
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public int GetPackageServiceIDByParentPackageIdAndGroupName(int parentPackageId, string groupName)
        {
            // Looks up a service id from a parent package id and a group name. parentPackageId is
            // passed as a plain int with no parameter attribute.
            return _packageController.GetPackageServiceIDByParentPackageIdAndGroupName(parentPackageId, groupName);
        }

        [HttpPost]
        [AiExposed]
        [UnrestrictedAccess("Secured by UserId attribute and returns only general package info")]
        public List<PackageInfo> GetMyPackages([UserId] int userId)
        {
            // GetMyPackages, GetRawMyPackages and GetDefaultPackageId all take userId through the
            // UserId attribute under UnrestrictedAccess; they differ only in result shape: a typed
            // list, a DataSet, or a single awaited id.
            return _packageController.GetMyPackages(userId);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by UserId attribute and returns only general package info")]
        public DataSet GetRawMyPackages([UserId] int userId)
        {
            return _packageController.GetRawMyPackages(userId);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by UserId attribute and returns only general package info")]
        [AiExposed]
        public async Task<int> GetDefaultPackageId([UserId] int userId)
        {
            return await _packageController.GetDefaultPackageId(userId);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only general package info")]
        [AiExposed]
        public PackageInfo GetPackage([PackageId(false)] int packageId)
        {
            // Reads a single package by id. GetPackagesByIds takes a whole array of ids and
            // carries no parameter attribute.
            return _packageController.GetPackage(packageId);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only the owner user id")]
        public int GetPackageOwnerId([PackageId(false)] int packageId)
        {
            return _packageController.GetPackageOwnerId(packageId);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by per-package CheckAccessToPackage in the controller")]
        [AiExposed]
        public PackageInfo[] GetPackagesByIds(int[] packageIds)
        {
            return _packageController.GetPackagesByIds(packageIds);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only quotas")]
        [AiExposed]
        public PackageContext GetPackageContext([PackageId(false)] int packageId, bool excludeMSOQuotas = false)
        {
            // excludeMSOQuotas defaults to false, so a request that leaves it out gets the full
            // package context including those quotas.
            return _packageController.GetPackageContext(packageId, excludeMSOQuotas);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only quotas")]
        public DataSet GetPackageQuotas([PackageId(false)] int packageId)
        {
            return _packageController.GetPackageQuotas(packageId);
        }

        [HttpPost]
        [UnrestrictedAccess("Secured by PackageId attribute and returns only quotas")]
        public DataSet GetNotOverriddenPackageQuotas([PackageId(false)] int packageId)
        {
            // Uses the three-argument overload of GetPackageQuotas with false and true, while
            // GetPackageQuotas above uses the one-argument form. The two actions therefore return
            // different quota sets for the same package.
            return _packageController.GetPackageQuotas(packageId, false, true);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetPackageQuotasForEdit([PackageId(false)] int packageId)
        {
            // The edit variant requires PackagesSummaryInformation read permission, while the
            // plain quota reads above are UnrestrictedAccess.
            return _packageController.GetPackageQuotasForEdit(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public async Task<List<HostingPlanQuotaInfo>> GetSelectedPackageOffers([PackageId(false)] int packageId)
        {
            return await _packageController.GetSelectedPackageOffers(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public async Task<PagedData<DataSetQuotaValue>> GetPackageOffers([PackageId(false)] int packageId, bool isO365Addon, int pageSize, int pageIndex, string searchInput, string searchColumn)
        {
            // Mirrors GetHostingPlanOffers for an existing package: the plan and server come from
            // the package itself, so only paging and search arguments are passed.
            return await _packageController.GetPackageOffers(packageId, isO365Addon, pageSize, pageIndex, searchInput, searchColumn);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public async Task<List<DataSetQuotaGroup>> GetPackageQuotasWithoutOffers([PackageId(false)] int packageId)
        {
            return await _packageController.GetPackageQuotasWithoutOffers(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        [AiExposed]
        public int GetPackageQuotaUsage([PackageId(false)] int packageId, int quotaId)
        {
            return _packageController.GetPackageQuotaUsage(packageId, quotaId);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public HostingPlanQuotaUsage[] GetPlanQuotaUsage(int planId, int quotaId)
        {
            // As in GetHostingPlanContext, the plan check on planId comes before the usage query,
            // so usage figures are only read after the plan id has been checked.
            _securityContext.CheckAccessToHostingPlan(planId);
            return _packageController.GetPlanQuotaUsage(planId, quotaId);
        }

        [HttpPost]
        [Access(PeerPerm.SubSpaces, RoleAccessType.Insert)]
        public PackageResult AddPackage([UserId] int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate)
        {
            // checkMaxSpacesOverload is always true from this action, so packages added here are
            // subject to that check and callers cannot turn it off. PackageResult carries the
            // outcome back.
            return _packageController.AddPackage(userId, planId, packageName, packageComments, statusId, purchaseDate, checkMaxSpacesOverload: true);
        }

        [HttpPost]
        [Access(PeerPerm.SubSpaces, RoleAccessType.Update)]
        public PackageResult UpdatePackage(PackageInfo package)
        {
            // UpdatePackage and UpdatePackageLiteral both pass true as the second argument, so the
            // two forms of the action behave alike apart from how the PackageInfo is built.
            return _packageController.UpdatePackage(package, true);
        }

        [HttpPost]
        [Access(PeerPerm.SubSpaces, RoleAccessType.Update)]
        public PackageResult UpdatePackageLiteral([PackageId(false)] int packageId, int statusId, int planId, DateTime purchaseDate, string packageName, string packageComments)
        {
            // Builds a PackageInfo from six separate fields. Every other property keeps the value
            // a new PackageInfo starts with, so an update through this form does not carry any
            // other package data the caller holds.
            var package = new PackageInfo();
            package.PackageId = packageId;
            package.StatusId = statusId;
            package.PlanId = planId;
            package.PurchaseDate = purchaseDate;
            package.PackageName = packageName;
            package.PackageComments = packageComments;

            return _packageController.UpdatePackage(package, true);
        }

        [HttpPost]
        [Access(PeerPerm.SubSpaces, RoleAccessType.Update)]
        public int UpdatePackageName([PackageId(false)] int packageId, string packageName, string packageComments)
        {
            return _packageController.UpdatePackageName(packageId, packageName, packageComments);
        }

        [HttpPost]
        [Access(PeerPerm.SubSpaces, RoleAccessType.Update, AccountTypes = PeerPermContext.Standalone)]
        public int SwitchPackageService([PackageId(false)] int packageId, int serviceId, string resourceGroupName)
        {
            // Limited to Standalone account types, unlike most update actions, which name no
            // account type or allow Space as well.
            return _packageController.SwitchPackageService(packageId, serviceId, resourceGroupName);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update)]
        public int UpdatePackageResellerData([PackageId(false)] int packageId, int parentPackageId, int planId)
        {
            return _packageController.UpdatePackageResellerData(packageId, parentPackageId, planId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Delete, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public int DeletePackage([PackageId(false)] int packageId, int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory)
        {
            // deleteSpaceDirectory chooses the backing call: true calls DeletePackageAll with
            // true, false calls DeletePackage with false. organizationIdsForLeaveO365Users is
            // passed through on both paths.
            if (deleteSpaceDirectory)
                return _packageController.DeletePackageAll(packageId, organizationIdsForLeaveO365Users, true);
            else
                return _packageController.DeletePackage(packageId, organizationIdsForLeaveO365Users, false);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public int ChangePackageStatus([PackageId(false)] int packageId, PackageStatus status)
        {
            // Passes true as the third argument, so every status change made through this action
            // runs in that mode.
            return _packageController.ChangePackageStatus(packageId, status, true);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update)]
        public void DistributePackageServices(int serverId)
        {
            // Returns nothing; any outcome of redistributing services for serverId is only visible
            // through exceptions or later reads.
            _packageController.DistributePackageServices(serverId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update)]
        public string EvaluateUserPackageTempate([UserId] int userId, [PackageId(false)] int packageId, string template)
        {
            // Evaluates the caller-supplied template text for the given user and package and
            // returns the resulting string.
            return _packageController.EvaluateUserPackageTempate(userId, packageId, template);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public PackageSettings GetPackageSettings([PackageId(false)] int packageId, string settingsName)
        {
            return _packageController.GetPackageSettings(packageId, settingsName);
        }

        [HttpPost]
        [AiExposed]
        [UnrestrictedAccess("Secured by PackageId and returns only options")]
        public PackageSettings GetPackageSettingsRecord([UserId] int userId, [PackageId(false)] int packageId, string settingsName)
        {
            // Unlike GetPackageSettings, this record variant also takes userId and is
            // UnrestrictedAccess, relying on the UserId and PackageId parameter attributes.
            return _packageController.GetPackageSettingsRecord(userId, packageId, settingsName);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update)]
        public int UpdatePackageSettings(PackageSettings settings)
        {
            return _packageController.UpdatePackageSettings(settings);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update)]
        public bool SetDefaultTopPackage([UserId] int userId, [PackageId(false)] int packageId)
        {
            // Returns the package controller's boolean for making packageId the default top
            // package of userId.
            return _packageController.SetDefaultTopPackage(userId, packageId);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Read)]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetPackageAddons([PackageId(false)] int packageId)
        {
            // Two Access attributes are stacked here, PackageAddons read and
            // PackagesSummaryInformation read; GetPackageAddonsArray carries the same pair.
            return _packageController.GetPackageAddons(packageId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Read)]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public PackageAddonInfo[] GetPackageAddonsArray([PackageId(false)] int packageId)
        {
            return _packageController.GetPackageAddonsArray(packageId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Read)]
        public PackageAddonInfo GetPackageAddon(int packageAddonId)
        {
            // Reads one add-on by packageAddonId. The id has no parameter attribute, so the
            // PackageAddons read permission on the action is the only declared check.
            return _packageController.GetPackageAddon(packageAddonId);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Insert, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public PackageResult AddPackageAddonById([PackageId(false)] int packageId, int addonPlanId, int quantity)
        {
            // Adds an add-on by plan id and quantity, with no status, purchase date or comments,
            // so the package controller decides those values.
            return _packageController.AddPackageAddonById(packageId, addonPlanId, quantity);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Insert, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public PackageResult AddPackageAddon(PackageAddonInfo addon)
        {
            return _packageController.AddPackageAddon(addon);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Insert, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public PackageResult AddPackageAddonLiteral([PackageId(false)] int packageId, int planId, int quantity, int statusId, DateTime purchaseDate, string comments)
        {
            // Builds a PackageAddonInfo from the literal fields and sends it through the same
            // AddPackageAddon path as the object form. Properties not set here keep their
            // defaults.
            var packageAddon = new PackageAddonInfo();
            packageAddon.PackageId = packageId;
            packageAddon.PlanId = planId;
            packageAddon.Quantity = quantity;
            packageAddon.StatusId = statusId;
            packageAddon.PurchaseDate = purchaseDate;
            packageAddon.Comments = comments;

            return _packageController.AddPackageAddon(packageAddon);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Update, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public PackageResult UpdatePackageAddon(PackageAddonInfo addon)
        {
            return _packageController.UpdatePackageAddon(addon);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Update, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public PackageResult UpdatePackageAddonLiteral(int packageAddonId, int planId, int quantity, int statusId, DateTime purchaseDate, string comments)
        {
            // The update form sets PackageAddonId rather than PackageId, because the existing
            // add-on is found by its own id; the owning package is not part of this request.
            var packageAddon = new PackageAddonInfo();
            packageAddon.PackageAddonId = packageAddonId;
            packageAddon.PlanId = planId;
            packageAddon.Quantity = quantity;
            packageAddon.StatusId = statusId;
            packageAddon.PurchaseDate = purchaseDate;
            packageAddon.Comments = comments;

            return _packageController.UpdatePackageAddon(packageAddon);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Delete, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public int DeletePackageAddon(int packageAddonId)
        {
            // Passes 0 as the deleting user's id. DeletePackageAddonWithUserId is the variant that
            // records a caller-supplied operator id.
            return _packageController.DeletePackageAddonAsOperator(packageAddonId, 0);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Delete, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public int DeletePackageAddonWithUserId(int packageAddonId, [UserId] int deletedByUserId)
        {
            // deletedByUserId goes through the UserId attribute and is then handed to the package
            // controller as the operator for this single deletion.
            return _packageController.DeletePackageAddonAsOperator(packageAddonId, deletedByUserId);
        }

        [HttpPost]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Delete, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public int DeleteSimilarPackageAddonsWithUserId(int packageAddonId, [UserId] int deletedByUserId)
        {
            // Same arguments as DeletePackageAddonWithUserId, but deletes the add-ons similar to
            // packageAddonId rather than only that one.
            return _packageController.DeleteSimilarPackageAddonsAsOperator(packageAddonId, deletedByUserId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.HostingAddons, RoleAccessType.Read)]
        public HostingAddOnCustomer[] GetHostingAddOnCustomers(int planId)
        {
            // Add-on customers are listed per plan id, so the same explicit plan check as
            // GetHostingPlanContext runs before the list is read.
            _securityContext.CheckAccessToHostingPlan(planId);
            return _packageController.GetHostingAddOnCustomers(planId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.Server, RoleAccessType.Read)]
        public HostingPlanCustomer[] GetHostingPlanCustomers(int planId)
        {
            // Same explicit plan check as the add-on customer list, under the Server read
            // permission instead of HostingAddons.
            _securityContext.CheckAccessToHostingPlan(planId);
            return _packageController.GetHostingPlanCustomers(planId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackageAddons, RoleAccessType.Read)]
        public int CheckAbilityOfPackageAddonChange(int packageAddonId, [PackageId(false)] int packageId, int newAddonPlanId, int newQuantity, PackageStatus newStatus)
        {
            // Returns an int code from the package controller describing whether the add-on may
            // change to the new plan, quantity and status. Nothing is changed by this call.
            return _packageController.CheckAbilityOfPackageAddonChange(packageAddonId, packageId, newAddonPlanId, newQuantity, newStatus);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetSearchableServiceItemTypes()
        {
            // Takes no arguments; the item types returned do not depend on the caller's ids.
            return _packageController.GetSearchableServiceItemTypes();
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetRawPackageItemsByType([PackageId(false)] int packageId, string itemTypeName, bool recursive)
        {
            // The type name is resolved with Type.GetType after passing through
            // Extensions.ConvertTypeToCore. The single-argument Type.GetType returns null when the
            // name cannot be resolved, and that null type is then passed on to the package
            // controller.
            var itemType = Type.GetType(itemTypeName != null ? Extensions.ConvertTypeToCore(itemTypeName) : null);
            return _packageController.GetRawPackageItemsByType(packageId, itemType, recursive);
        }

        [HttpPost]
        [UnrestrictedAccess("Access is checked by GroupName attribute")]
        public DataSet GetRawPackageItemsPaged([PackageId(false)] int packageId, [GroupName] string groupName, string typeName, int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Resolves typeName the same way as GetRawPackageItemsByType, inline in the call. The
            // action passes serverId but no serviceId.
            return _packageController.GetRawPackageItemsPaged(packageId, groupName, Type.GetType(typeName != null ? Extensions.ConvertTypeToCore(typeName) : null), serverId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [UnrestrictedAccess("Access is checked by GroupName attribute")]
        public DataSet GetRawPackageItemsPagedFiltered([PackageId(false)] int packageId, [GroupName] string groupName, string typeName, int serverId, int serviceId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Identical to GetRawPackageItemsPaged except that serviceId is added, which selects
            // the package controller overload that also filters by service.
            return _packageController.GetRawPackageItemsPaged(packageId, groupName, Type.GetType(typeName != null ? Extensions.ConvertTypeToCore(typeName) : null), serverId, serviceId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public DataSet GetRawPackageItems([PackageId(false)] int packageId)
        {
            return _packageController.GetRawPackageItems(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update, AccountTypes = PeerPermContext.Standalone)]
        public int DetachPackageItem(int itemId)
        {
            // Detaching is limited to Standalone accounts. itemId has no parameter attribute here,
            // while MovePackageItem marks its item id with OrgItemId.
            return _packageController.DetachPackageItem(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Update, AccountTypes = PeerPermContext.Standalone)]
        public int MovePackageItem([OrgItemId] int itemId, int destinationServiceId)
        {
            // Moves the item to destinationServiceId; only the item id is marked with OrgItemId.
            return _packageController.MovePackageItem(itemId, destinationServiceId);
        }

        [HttpPost]
        [AiExposed]
        [UnrestrictedAccess("Access is checked by ItemId attribute")]
        public int GetPackageItemServiceId([OrgItemId] int itemId)
        {
            return _packageController.GetPackageItemServiceId(itemId);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public QuotaValueInfo GetPackageQuota([PackageId(false)] int packageId, string quotaName)
        {
            // Reads a named quota for one package. GetLicenseQuota below takes only a quota name
            // and no package or user id.
            return _packageController.GetPackageQuota(packageId, quotaName);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public QuotaValueInfo GetLicenseQuota(string quotaName)
        {
            return _packageController.GetLicenseQuota(quotaName);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public int SendAccountSummaryLetter([UserId] int userId, string to, string cc)
        {
            // The fourth argument is always false from this action. The to and cc values are
            // passed exactly as given.
            return _packageController.SendAccountSummaryLetter(userId, to, cc, false);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public int SendPackageSummaryLetter([PackageId(false)] int packageId, string to, string cc)
        {
            // The last argument is true only when cc has non-whitespace text: cc null, empty or
            // three spaces gives false, while any real recipient gives true.
            return _packageController.SendPackageSummaryLetter(packageId, to, cc, false, !string.IsNullOrWhiteSpace(cc));
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public string GetEvaluatedPackageTemplateBody([PackageId(false)] int packageId)
        {
            // Both template-body actions pass false as the second argument, so each evaluates with
            // that setting fixed.
            return _packageController.GetEvaluatedPackageTemplateBody(packageId, false);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Read)]
        public string GetEvaluatedAccountTemplateBody([UserId] int userId)
        {
            return _packageController.GetEvaluatedAccountTemplateBody(userId, false);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Insert, AccountTypes = PeerPermContext.Standalone | PeerPermContext.Space)]
        public PackageResult AddPackageWithResources([UserId] int userId, int planId, string spaceName, int statusId, bool sendLetter, bool createResources, string domainName, bool createWebSite, bool createFtpAccount, string ftpAccountName, bool createMailAccount, string hostName)
        {
            // Creates the package and, depending on the flags, its domain, web site, FTP account
            // and mail account in one call. Each flag and name is passed through unchanged.
            return _packageController.AddPackageWithResources(userId, planId, spaceName, statusId, sendLetter, createResources, domainName, createWebSite, createFtpAccount, ftpAccountName, createMailAccount, hostName);
        }

        [HttpPost]
        [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Insert)]
        public int CreateUserWizard(int parentPackageId, string username, string password, int roleId, string firstName, string lastName, string email, string secondaryEmail, bool htmlMail, bool sendAccountLetter, bool createPackage, int planId, bool sendPackageLetter, string domainName, bool tempDomain, bool createWebSite, bool createFtpAccount, string ftpAccountName, bool createMailAccount, string hostName, bool createZoneRecord)
        {
            // The only action that uses IUserCreationWizard. All 21 parameters are forwarded in
            // the order they arrive, so a change to the wizard's signature must be matched here
            // argument by argument.
            return _userCreationWizard.CreateUserAccount(parentPackageId, username, password, roleId, firstName, lastName, email, secondaryEmail, htmlMail, sendAccountLetter, createPackage, planId, sendPackageLetter, domainName, tempDomain, createWebSite, createFtpAccount, ftpAccountName, createMailAccount, hostName, createZoneRecord);
        }

        [HttpPost]
        [Access(PeerPerm.BandwidthSummaryRead, RoleAccessType.Read)]
        [Access(PeerPerm.BandwidthReportSendEmail, RoleAccessType.Read)]
        public DataSet GetPackagesBandwidthPaged([UserId] int userId, [PackageId(false)] int packageId, DateTime startDate, DateTime endDate, string sortColumn, int startRow, int maximumRows)
        {
            // Filters by both userId and packageId and passes the date range and paging as given.
            // Two Access attributes are stacked, bandwidth summary read and bandwidth report
            // send-email read.
            return _packageController.GetPackagesBandwidthPaged(userId, packageId, startDate, endDate, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.DiskspaceSummaryRead, RoleAccessType.Read)]
        [Access(PeerPerm.DiskspaceReportSendEmail, RoleAccessType.Read)]
        public DataSet GetPackagesDiskspacePaged([UserId] int userId, [PackageId(false)] int packageId, string sortColumn, int startRow, int maximumRows)
        {
            // Diskspace paging takes no date range, unlike the bandwidth version above.
            return _packageController.GetPackagesDiskspacePaged(userId, packageId, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.BandwidthSummaryRead, RoleAccessType.Read)]
        [Access(PeerPerm.BandwidthReportSendEmail, RoleAccessType.Read)]
        public DataSet GetPackageBandwidth([PackageId(false)] int packageId, DateTime startDate, DateTime endDate)
        {
            return _packageController.GetPackageBandwidth(packageId, startDate, endDate);
        }

        [HttpPost]
        [Access(PeerPerm.DiskspaceSummaryRead, RoleAccessType.Read)]
        [Access(PeerPerm.DiskspaceReportSendEmail, RoleAccessType.Read)]
        public DataSet GetPackageDiskspace([PackageId(false)] int packageId)
        {
            return _packageController.GetPackageDiskspace(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.DiskspaceSummaryRead, RoleAccessType.Read)]
        public DataSet GetOverusageSummaryReport([UserId] int userId, [PackageId(false)] int packageId, DateTime startDate, DateTime endDate)
        {
            // Filtered by the date range and guarded only by DiskspaceSummaryRead, even though the
            // report combines overusage figures.
            return _packageController.GetOverusageSummaryReport(userId, packageId, startDate, endDate);
        }

        [HttpPost]
        [Access(PeerPerm.DiskspaceSummaryRead, RoleAccessType.Read)]
        public DataSet GetDiskspaceOverusageDetailsReport([UserId] int userId, [PackageId(false)] int packageId)
        {
            return _packageController.GetDiskspaceOverusageDetailsReport(userId, packageId);
        }

        [HttpPost]
        [Access(PeerPerm.BandwidthSummaryRead, RoleAccessType.Read)]
        public DataSet GetBandwidthOverusageDetailsReport([UserId] int userId, [PackageId(false)] int packageId, DateTime startDate, DateTime endDate)
        {
            // The action name says BandwidthOverusageDetailsReport but it calls
            // GetBandwidthDetailsReport; clients use the action name, so the two names can change
            // independently.
            return _packageController.GetBandwidthDetailsReport(userId, packageId, startDate, endDate);
        }
    }
}
