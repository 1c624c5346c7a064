/*
 * Declares the package contract of the enterprise server's controller layer: hosting plans and
 * add-ons, packages and their nested packages, quotas and offers, service items, package settings,
 * summary letters and templates, bandwidth and disk-space data, and usage reports. Many members
 * carry a GeneratedFacadeMethod attribute that names a MemberKeys.Packages key, some mix of the
 * AuditLog, SecurityCheck and Profiling flags, and sometimes a third bool argument. Others carry
 * only Logic(LogicLevel.Controller), and a few carry nothing. The same data is often offered in
 * more than one shape: a raw DataSet, a typed list or array, and sometimes a Task-returning form.
 * Default parameter values declared here are the ones used by every call made through this
 * interface type, whatever defaults the implementing class declares.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Many names are overloaded, among them AddPackage, ChangePackageStatus, DeletePackageAddon,
    /// GetPackageQuotas, GetPackageItemsByType, GetPackageItemsPaged, GetRawPackageItemsPaged,
    /// GetPackageItemsByName, CheckServiceItemExists, GetServiceItemsCount and
    /// SendPackageSummaryLetter. An implementer must supply every overload, and the caller's
    /// argument count and types decide which one runs.
    /// </summary>
    public interface IPackageController
    {
        #region Facade methods

        /// <summary>
        /// Returns plan rows as a DataSet. GetHostingPlansArray takes the same three arguments and
        /// shares this member key, but it passes no third attribute argument where this one passes
        /// false. Because inheritableByReseller is a bool?, null is a third value that callers can
        /// send alongside true and false.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlans, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        DataSet GetHostingPlans(int userId, bool? inheritableByReseller, bool importAll);

        /// <summary>
        /// Typed counterpart of GetHostingPlans that returns HostingPlanInfo objects instead of
        /// rows. It is synchronous, whereas the add-on array form GetHostingAddonsArray returns a
        /// Task, so the two are consumed differently.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlans, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        HostingPlanInfo[] GetHostingPlansArray(int userId, bool? inheritableByReseller, bool importAll);

        /// <summary>
        /// Add-on counterpart of GetHostingPlans, with the same userId, nullable
        /// inheritableByReseller and importAll arguments and the same false third attribute
        /// argument.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingAddons, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        DataSet GetHostingAddons(int userId, bool? inheritableByReseller, bool importAll);

        /// <summary>
        /// Unlike GetHostingPlansArray, this returns a Task, so callers must await it to reach the
        /// array.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingAddons, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        Task<HostingAddonInfo[]> GetHostingAddonsArray(int userId, bool? inheritableByReseller, bool importAll);

        /// <summary>
        /// Takes only a user id and yields its answer as a Task&lt;bool&gt;, so the result is
        /// available only after awaiting.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.HasAvailableInheritableAddons, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        Task<bool> HasAvailableInheritableAddons(int userId);

        /// <summary>
        /// Declares only the AuditLog flag, with true as the third argument. The members around it
        /// also declare SecurityCheck and Profiling, and this one declares neither.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.AddonExceedsQuota, GenerateFacadeMethod.AuditLog, true)]
        Task<bool> AddonExceedsQuota(int packageId, int addonId, int quantity);

        /// <summary>
        /// Looks up one plan by id. GetHostingPlanContext takes the same planId and returns a
        /// HostingPlanContext instead of the plain plan record.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlan, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        HostingPlanInfo GetHostingPlan(int planId);

        /// <summary>
        /// Carries neither a GeneratedFacadeMethod nor a Logic attribute, unlike the hosting-plan
        /// members around it.
        /// </summary>
        PackagePlanSummary GetPackagePlanSummary(int packageId);

        /// <summary>
        /// Maps a plan id to a package id and returns it as a plain int, not as a PackageResult.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlanPackageId, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        int GetHostingPlanPackageId(int planId);

        /// <summary>
        /// Pages with pageSize and pageIndex and filters with a free-text searchInput against
        /// searchColumn. The package listings further down page with startRow and maximumRows
        /// instead, so paging values from one family cannot be passed to the other unchanged.
        /// isO365Addon is a bool?, so null is accepted here, whereas GetPackageOffers takes a plain
        /// bool.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlanOffers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        Task<PagedData<DataSetQuotaValue>> GetHostingPlanOffers(int packageId, int planId, int serverId, bool? isO365Addon, int pageSize, int pageIndex, string searchInput, string searchColumn);

        /// <summary>
        /// Takes the same packageId, planId and serverId triple as GetSelectedHostingPlanOffers and
        /// GetHostingPlanQuotas, and returns the quotas grouped as DataSetQuotaGroup entries.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlanQuotasWithoutOffers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        Task<List<DataSetQuotaGroup>> GetHostingPlanQuotasWithoutOffers(int packageId, int planId, int serverId);

        /// <summary>
        /// Returns HostingPlanQuotaInfo records for the same triple as a Task, so callers must
        /// await the list.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetSelectedHostingPlanOffers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        Task<List<HostingPlanQuotaInfo>> GetSelectedHostingPlanOffers(int packageId, int planId, int serverId);

        /// <summary>
        /// Synchronous DataSet form of the packageId, planId and serverId lookup that the two
        /// Task-returning quota members above also take.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlanQuotas, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        DataSet GetHostingPlanQuotas(int packageId, int planId, int serverId);

        /// <summary>
        /// Takes only a planId, the same key GetHostingPlan uses, and returns a richer
        /// HostingPlanContext.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlanContext, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        HostingPlanContext GetHostingPlanContext(int planId);

        /// <summary>
        /// Takes both a userId and an ownerId and returns a typed List&lt;HostingPlanInfo&gt;
        /// rather than a DataSet.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetUserAvailableHostingPlans, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        List<HostingPlanInfo> GetUserAvailableHostingPlans(int userId, int ownerId);

        [GeneratedFacadeMethod(MemberKeys.Packages.GetUserAvailableHostingPlans, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        List<HostingPlanInfo> GetUserAvailableHostingAddons(int userId);

        /// <summary>
        /// AddHostingPlan and DeleteHostingPlan return a bare int, while UpdateHostingPlan returns
        /// a PackageResult, so callers must read each outcome differently.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.AddHostingPlan, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        int AddHostingPlan(HostingPlanInfo plan);

        /// <summary>
        /// Takes the whole HostingPlanInfo rather than an id, and returns a PackageResult.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdateHostingPlan, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        PackageResult UpdateHostingPlan(HostingPlanInfo plan);

        /// <summary>
        /// Takes just the plan id and returns an int.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.DeleteHostingPlan, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        int DeleteHostingPlan(int planId);

        /// <summary>
        /// Takes a server id, returns nothing, and carries no attributes.
        /// </summary>
        void DistributePackageServices(int serverId);

        #endregion

        #region Packages
        // GetMyPackages
        [GeneratedFacadeMethod(MemberKeys.Packages.GetMyPackages, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        List<PackageInfo> GetMyPackages(int userId);

        // GetMyPackageIdsAsync
        [GeneratedFacadeMethod(MemberKeys.Packages.GetMyPackageIdsAsync, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        Task<List<int>> GetMyPackageIdsAsync(int userId);

        // GetPackages
        [GeneratedFacadeMethod(MemberKeys.Packages.GetMyPackages, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        List<PackageInfo> GetPackages(int userId);

        /// <summary>
        /// Marked Obsolete without the error flag, so existing callers still build but are warned
        /// at each use; the attribute's own message asks readers to inspect the implementation
        /// first.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageIdsNoRecurse, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Obsolete("Deprecated. Please take a look to the code first before using it.")]
        [Logic(LogicLevel.Controller)]
        List<int> GetPackageIdsNoRecurse(int userId);

        /// <summary>
        /// Returns a DataSet summary for one package's nested packages. GetNestedPackagesPaged is
        /// the paged, filtered listing over the same nesting.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetNestedPackagesSummary, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetNestedPackagesSummary(int packageId);

        /// <summary>
        /// Typed list form with no attributes. GetRawPackagePackages takes the same packageId and
        /// recursive pair and returns a DataSet.
        /// </summary>
        List<PackageInfo> GetPackagePackages(int packageId, bool recursive);

        // GetRawMyPackages
        [GeneratedFacadeMethod(MemberKeys.Packages.GetRawMyPackages, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetRawMyPackages(int userId);

        // GetRawPackages
        [GeneratedFacadeMethod(MemberKeys.Packages.GetRawMyPackages, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackages(int userId);

        // GetRawPackagePackages
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackagePackages(int packageId, bool recursive);

        // GetPackagesPaged
        [Logic(LogicLevel.Controller)]
        DataSet GetPackagesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        // GetNestedPackagesPaged
        [GeneratedFacadeMethod(MemberKeys.Packages.GetNestedPackagesPaged, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetNestedPackagesPaged(
            int packageId, string filterColumn, string filterValue, int statusId, int planId, int serverId, string sortColumn, int startRow, int maximumRows);

        // SearchServiceItemsPaged
        [GeneratedFacadeMethod(MemberKeys.Packages.SearchServiceItemsPaged, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet SearchServiceItemsPaged(int userId, int itemTypeId, string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Takes eleven positional arguments in a row: userId, filterColumn, filterValue, statusId,
        /// roleId, sortColumn, startRow, maximumRows, colType, fullType, onlyFind. Strings and ints
        /// sit side by side, so named arguments make a call much easier to check.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetSearchObject(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow,
            int maximumRows, string colType, string fullType, bool onlyFind);

        /// <summary>
        /// The short search form, taking only a user id and filter text. GetSearchObject is the
        /// form with column, status, role and paging arguments.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetTextSearchObject(int userId, string filterValue);

        /// <summary>
        /// All sixteen parameters use PascalCase names, unlike every other member of this
        /// interface. That matters to callers who pass named arguments, because the names must be
        /// written exactly this way.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetSearchTableByColumns(string PagedStored, string FilterValue, int MaximumRows, bool Recursive, int PoolID, int ServerID, int StatusID,
    int PlanID, int OrgID, string ItemTypeName, string GroupName, int PackageID, string VPSType, int RoleID, int UserID, string FilterColumns);
        #endregion

        #region Quotas


        /// <summary>
        /// Single-argument overload. The three-argument overload below adds the excludeMSOQuotas
        /// and excludeOverridenQuotas flags and returns the same DataSet shape.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetPackageQuotas(int packageId);

        [Logic(LogicLevel.Controller)]
        DataSet GetPackageQuotas(int packageId, bool excludeMSOQuotas, bool excludeOverridenQuotas);

        /// <summary>
        /// Package-level counterpart of GetSelectedHostingPlanOffers that takes only packageId,
        /// without a plan or server id, and returns a Task.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        Task<List<HostingPlanQuotaInfo>> GetSelectedPackageOffers(int packageId);

        /// <summary>
        /// Package-level counterpart of GetHostingPlanQuotasWithoutOffers, keyed by packageId
        /// alone.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        Task<List<DataSetQuotaGroup>> GetPackageQuotasWithoutOffers(int packageId);

        /// <summary>
        /// isO365Addon is a plain bool here, unlike the bool? in GetHostingPlanOffers, so
        /// package-level offer paging has no null case. It uses the same pageSize and pageIndex
        /// paging.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        Task<PagedData<DataSetQuotaValue>> GetPackageOffers(int packageId, bool isO365Addon, int pageSize, int pageIndex, string searchInput, string searchColumn);

        /// <summary>
        /// A DataSet distinct from GetPackageQuotas that takes the same packageId.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetPackageQuotasForEdit(int packageId);

        /// <summary>
        /// Returns the usage of one quota id within one package as an int. GetPlanQuotaUsage
        /// returns an array of HostingPlanQuotaUsage per plan instead.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageQuotaUsage, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int GetPackageQuotaUsage(int packageId, int quotaId);

        /// <summary>
        /// Takes a planId rather than a packageId and returns one HostingPlanQuotaUsage entry per
        /// element of the array.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPlanQuotaUsage, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        HostingPlanQuotaUsage[] GetPlanQuotaUsage(int planId, int quotaId);
        
        #endregion

        // Package
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackage, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageInfo GetPackage(int packageId);

        // GetPackagesByIds
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackagesByIds, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageInfo[] GetPackagesByIds(int[] packageIds);

        /// <summary>
        /// excludeMSOQuotas defaults to false for calls made through this interface.
        /// GetCachedPackageContext declares the same parameters and the same default.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageContext, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageContext GetPackageContext(int packageId, bool excludeMSOQuotas = false);

        /// <summary>
        /// Returns the full UserInfo of the owner and carries no attributes. GetPackageOwnerId
        /// below returns only the id and carries the facade attribute.
        /// </summary>
        UserInfo GetPackageOwner(int packageId);

        /// <summary>
        /// Returns only an int id. Use GetPackageOwner when the owner record itself is needed.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageOwnerId, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int GetPackageOwnerId(int packageId);

        // AddPackage
        [GeneratedFacadeMethod(MemberKeys.Packages.AddPackage, GenerateFacadeMethod.AuditLog| GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageResult AddPackageWithResources(
            int userId,
            int planId,
            string spaceName,
            int statusId,
            bool sendLetter,
            bool createResources,
            string domainName,
            bool createWebSite,
            bool createFtpAccount,
            string ftpAccountName,
            bool createMailAccount,
            string hostName);

        /// <summary>
        /// Overload resolution among the AddPackage forms: a positional call with seven arguments,
        /// ending in sendLetter, matches both this overload and the nine-parameter one. C# picks
        /// this one because it needs no default values. Only a call that supplies
        /// checkMaxSpacesOverload, positionally or by name, reaches the nine-parameter overload.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.AddPackage, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageResult AddPackage(int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate, bool sendLetter);

        /// <summary>
        /// Adds the signup flag. A positional call with eight arguments binds here rather than to
        /// the nine-parameter overload below, for the same reason: this candidate needs no
        /// defaults.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        PackageResult AddPackage(int userId, int planId, string packageName, string packageComments,
            int statusId, DateTime purchaseDate, bool sendLetter, bool signup);

        /// <summary>
        /// The form esPackagesController calls: checkMaxSpacesOverload asks for the max-spaces check.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        PackageResult AddPackage(int userId, int planId, string packageName, string packageComments,
            int statusId, DateTime purchaseDate, bool sendLetter = false, bool signup = false, bool checkMaxSpacesOverload = false);

        // UpdatePackage
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdatePackage, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageResult UpdatePackage(PackageInfo package, bool logging = true);

        /// <summary>
        /// Declares SecurityCheck and Profiling but not AuditLog, unlike the neighbouring update
        /// members.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdatePackageName, GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int UpdatePackageName(int packageId, string packageName, string packageComments);

        /// <summary>
        /// Takes both a serviceId and a resourceGroupName for one package and returns an int.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.SwitchPackageService, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int SwitchPackageService(int packageId, int serviceId, string resourceGroupName);

        /// <summary>
        /// Takes a parentPackageId and planId next to packageId. All three are ints, so argument
        /// order is not checked by type.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        int UpdatePackageResellerData(int packageId, int parentPackageId, int planId);

        // DeletePackage
        [GeneratedFacadeMethod(MemberKeys.Packages.DeletePackage, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int DeletePackage(int packageId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = false);

        /// <summary>
        /// The defaults differ from DeletePackage: deleteSpaceDirectory defaults to true here and
        /// to false there, so a one-argument call to each passes a different value for that flag.
        /// organizationIdsForLeaveO365Users defaults to null in both.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.DeletePackageAll, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        int DeletePackageAll(int packageId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true);

        /// <summary>
        /// The two ChangePackageStatus overloads share one member key. This one has no taskId. The
        /// one below takes a string taskId first, so positional calls cannot bind to the wrong
        /// overload.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.ChangePackageStatus, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int ChangePackageStatus(int packageId, PackageStatus status, bool async);

        [GeneratedFacadeMethod(MemberKeys.Packages.ChangePackageStatus, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        int ChangePackageStatus(string taskId, int packageId, PackageStatus status, bool async);

        /// <summary>
        /// Works on a list of packages and adds changedByUserStatusChange.
        /// ChangePackagesServiceAsync takes the same status, list and flag in a different order,
        /// with status first.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.ChangePackagesStatus, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        int ChangePackagesStatus(List<PackageInfo> packages, PackageStatus status, bool changedByUserStatusChange, bool async);

        /// <summary>
        /// Returns void rather than a Task, so callers have nothing to await and no completion
        /// signal from this call.
        /// </summary>
        void ChangePackagesServiceAsync(PackageStatus status, List<PackageInfo> changedPackages, bool changedByUserStatusChange);

        /// <summary>
        /// Paired with UpdatePackageBandwidthUpdate, which takes the same packageId and a DateTime.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DateTime GetPackageBandwidthUpdate(int packageId);

        /// <summary>
        /// Returns nothing, so callers get no confirmation value back.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        void UpdatePackageBandwidthUpdate(int packageId, DateTime updateDate);

        /// <summary>
        /// Takes only a package id. Nothing else is passed in and nothing comes back.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        void UpdatePackageHardQuota(int packageId);

        #region Access
        /// <summary>
        /// Answers a yes-or-no question for one user and package pair.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetUserPackageAccess, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        bool GetUserPackageAccess(int userId, int packageId);
        #endregion


        #region PackageAddons
        /// <summary>
        /// The per-package add-on listing comes in three shapes: this DataSet, GetPackageAddonsList
        /// and GetPackageAddonsArray. All three take the same packageId.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageAddons, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetPackageAddons(int packageId);

        /// <summary>
        /// Typed List form of the package add-on listing, with the full set of facade flags.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageAddonsList, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        List<PackageAddonInfo> GetPackageAddonsList(int packageId);

        /// <summary>
        /// The array form declares only the AuditLog flag, where the DataSet and List forms also
        /// declare SecurityCheck and Profiling.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageAddonsArray, GenerateFacadeMethod.AuditLog)]
        [Logic(LogicLevel.Controller)]
        PackageAddonInfo[] GetPackageAddonsArray(int packageId);

        /// <summary>
        /// Looks up by package add-on id, not by package id.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageAddon, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageAddonInfo GetPackageAddon(int packageAddonId);

        /// <summary>
        /// Adds an add-on from a plan id and a quantity and returns a PackageResult.
        /// AddPackageAddon takes a complete PackageAddonInfo instead.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.AddPackageAddonById, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageResult AddPackageAddonById(int packageId, int addonPlanId, int quantity);

        /// <summary>
        /// Takes the whole PackageAddonInfo. UpdatePackageAddon takes the same type and also
        /// returns a PackageResult.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.AddPackageAddon, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageResult AddPackageAddon(PackageAddonInfo addon);

        /// <summary>
        /// Same argument type and result type as AddPackageAddon.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdatePackageAddon, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageResult UpdatePackageAddon(PackageAddonInfo addon);

        /// <summary>
        /// This one-argument overload carries the facade attribute. The two-argument overload
        /// below, which adds deletedByUserId, carries none.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.DeletePackageAddon, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int DeletePackageAddon(int packageAddonId);

        // add deleter param to see who deleted this
        int DeletePackageAddon(int packageAddonId, int deletedByUserId);

        // add deleter param to see who deleted this
        int DeleteSimilarPackageAddons(int packageAddonId, int deletedByUserId);



        // the same for operators - delete addons from another user's packages
        [GeneratedFacadeMethod(MemberKeys.Packages.DeletePackageAddonAsOperator, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck, true)]
        int DeletePackageAddonAsOperator(int packageAddonId, int deletedByUserId);

        /// <summary>
        /// Like DeletePackageAddonAsOperator, this declares AuditLog and SecurityCheck with true as
        /// the third argument, but no Profiling flag.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.DeleteSimilarPackageAddonsAsOperator, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck, true)]
        int DeleteSimilarPackageAddonsAsOperator(int packageAddonId, int deletedByUserId);


        /// <summary>
        /// store PackageAddonHistory
        /// </summary>
        /// <param name="packageAddonInfo"></param>
        /// <param name="action">see <see cref="PackageAddonHistoryActionEnum"/></param>
        /// <param name="isNotificationProcessed"></param>
        [GeneratedFacadeMethod(MemberKeys.Packages.StorePackageAddonHistory, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        void StorePackageAddonHistory(PackageAddonInfo packageAddonInfo, PackageAddonHistoryActionEnum action, bool isNotificationProcessed);


        /// <summary>
        /// isNotificationProcessed is a bool?, so null is a third value that callers can send
        /// alongside true and false.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageAddonsHistory, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        List<PackageAddonHistory> GetPackageAddonsHistory(int packageId, bool? isNotificationProcessed);


        /// <summary>
        /// Takes a package id and a package add-on id, returns nothing, and passes false as the
        /// third attribute argument.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdatePackageAddonHistorySetNotificationProcessed, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        void UpdatePackageAddonHistorySetNotificationProcessed(int packageId, int packageAddonID);

        /// <summary>
        /// isNotificationProcessed defaults to null when called through this interface, so a
        /// two-argument call passes null.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageAddonHistorySingleLatest, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        PackageAddonHistory GetPackageAddonHistorySingleLatest(int packageId, int packageAddonID, bool? isNotificationProcessed = null);


        /// <summary>
        /// Takes a plan id and returns an array of HostingAddOnCustomer. GetHostingPlanCustomers
        /// has the same shape for HostingPlanCustomer.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingAddOnCustomers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, true)]
        [Logic(LogicLevel.Controller)]
        HostingAddOnCustomer[] GetHostingAddOnCustomers(int planId);

        /// <summary>
        /// Passes true as the third attribute argument, as GetHostingAddOnCustomers does.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetHostingPlanCustomers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, true)]
        [Logic(LogicLevel.Controller)]
        HostingPlanCustomer[] GetHostingPlanCustomers(int planId);

        /// <summary>
        /// Takes the proposed new plan id, quantity and status for an existing add-on in a package
        /// and returns an int. It carries no facade attribute.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        int CheckAbilityOfPackageAddonChange(int packageAddonId, int packageId, int newAddonPlanId, int newQuantity, PackageStatus newStatus);

        #endregion
        // ServiceItemType

        [Logic(LogicLevel.Controller)]
        DataSet GetSearchableServiceItemTypes();

        /// <summary>
        /// Returns a single service id, where GetPackageServiceIds returns a list for the same
        /// packageId and groupName pair.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        int GetPackageServiceId(int packageId, string groupName);

        /// <summary>
        /// List form of GetPackageServiceId, with the same packageId and groupName arguments.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<int> GetPackageServiceIds(int packageId, string groupName);

        /// <summary>
        /// Same packageId and groupName pair as GetPackageServiceIds, also returning a
        /// List&lt;int&gt;.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<int> GetAllPackageServiceIdsOfServer(int packageId, string groupName);

        /// <summary>
        /// Another List&lt;int&gt; lookup over the same packageId and groupName pair.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<int> GetAllPackageServiceIdsDynamic(int packageId, string groupName);

        /// <summary>
        /// Takes only packageId and returns a list of ints with no group filter argument.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<int> GetPackageServices(int packageId);

        /// <summary>
        /// Takes a parent package id rather than the package's own id, together with a group name.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        int GetPackageServiceIDByParentPackageIdAndGroupName(int parentPackageId, string groupName);

        #region Service Items

        // GetPackageItemsByName
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageItemsByName, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByName(int packageId, string itemName);

        ////////////////////////////////////////////
        // GetPackageItemsByType
        // Change name of method - operators
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, string groupName, Type itemType);

        /// <summary>
        /// The four GetPackageItemsByType overloads differ only in whether groupName and recursive
        /// are supplied. This one takes neither.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, Type itemType);

        // Change name of method - reseller / customers
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, Type itemType, bool recursive);

        /// <summary>
        /// The overload that takes both groupName and recursive. GetPackageItemsByTypeInternal
        /// declares exactly the same parameters.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, string groupName, Type itemType, bool recursive);

        /// <summary>
        /// Declared on the public interface despite its Internal suffix, so any holder of
        /// IPackageController can call it.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByTypeInternal(int packageId, string groupName, Type itemType, bool recursive);

        // this is for user_info.aspx, appPoolManagement.cs etc..
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItemsByType(int packageId, Type itemType, bool recursive);

        /// <summary>
        /// DataSet counterpart of the four-argument GetPackageItemsByType, with the same parameters
        /// in the same order.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItemsByType(int packageId, string groupName, Type itemType, bool recursive);
        ////////////////////////////////////////////

        // GetPackageItemsPaged
        // change in ExchangeTests.cs. Type should be skydrive
        [Logic(LogicLevel.Controller)]
        ServiceItemsPaged GetPackageItemsPaged(int packageId, Type itemType, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        // previously by accident was named GetPackageItemsPaged so it was hiding the other service - that's why no controller popup later
        [Logic(LogicLevel.Controller)]
        ServiceItemsPaged GetPackageItemsPaged(int packageId, Type itemType, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// DataSet twin of the GetPackageItemsPaged overload that takes recursive, with identical
        /// parameters.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItemsPaged(int packageId, Type itemType, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Adds groupName ahead of itemType, with no recursive flag.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        ServiceItemsPaged GetPackageItemsPaged(int packageId, string groupName, Type itemType, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Takes both groupName and recursive. The paged overloads page with startRow and
        /// maximumRows.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        ServiceItemsPaged GetPackageItemsPaged(int packageId, string groupName, Type itemType, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// DataSet twin of the overload above. The two overloads after it insert serverId, and then
        /// serviceId as well, before recursive.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        // not called from the UI at all
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, int serverId, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        // not called from the UI at all
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, int serverId, int serviceId, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);
        ////////////////////////////////////////////////////

        // GetServiceItemsCount
        [GeneratedFacadeMethod(MemberKeys.Packages.GetServiceItemsCount, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        int GetServiceItemsCount(Type itemType, string groupName);

        /// <summary>
        /// Adds a serviceId to the two-argument form above. That form carries the facade attribute
        /// and this one does not.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        int GetServiceItemsCount(Type itemType, string groupName, int serviceId);

        // GetPackageItemsDataSet
        [Logic(LogicLevel.Controller)]
        DataSet GetPackageItemsDataSet(int packageId);

        // GetPackageItems
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItems(int packageId);

        /// <summary>
        /// The third shape for one package's items, beside GetPackageItemsDataSet and the typed
        /// GetPackageItems, all taking the same packageId.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        DataSet GetRawPackageItems(int packageId);

        // GetServiceItemsDataSet
        [Logic(LogicLevel.Controller)]
        DataSet GetServiceItemsDataSet(int serviceId);

        // GetServiceItems
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetServiceItems(int serviceId);

        // GetServiceItemTypes
        [GeneratedFacadeMethod(MemberKeys.Packages.GetServiceItemTypes, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItemType> GetServiceItemTypes();

        // GetServiceItemType
        [GeneratedFacadeMethod(MemberKeys.Packages.GetServiceItemType, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        ServiceProviderItemType GetServiceItemType(int itemTypeId);

        // GetServiceItemsForStatistics
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetServiceItemsForStatistics(int serviceId, int packageId,
            bool calculateDiskspace, bool calculateBandwidth, bool suspendable, bool disposable);

        /// <summary>
        /// The only member of this interface marked LogicLevel.BackendController. It maps an item
        /// id to an int service id.
        /// </summary>
        [Logic(LogicLevel.BackendController)]
        int GetPackageItemServiceId(int itemId);

        // GetPackageItem
        [Logic(LogicLevel.Controller)]
        ServiceProviderItem GetPackageItem(int itemId);

        // GetServicesItems
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetServicesItems();

        // GetPackageItemByName
        [Logic(LogicLevel.Controller)]
        ServiceProviderItem GetPackageItemByName(int packageId, string itemName, Type itemType);

        // GetPackageItemByName
        // change name from GetPackageGeneratedContentItemByName
        [Logic(LogicLevel.Controller)]
        ServiceProviderItem GetPackageItemByName(int packageId, string groupName, string itemName, Type itemType);

        /// <summary>
        /// List form that takes the same three arguments as the first GetPackageItemByName
        /// overload, which returns a single item instead.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> GetPackageItemsByName(int packageId, string itemName, Type itemType);

        // GetServiceItemsCountByName
        [Logic(LogicLevel.Controller)]
        int GetServiceItemsCountByNameAndServiceId(int serviceId, string groupName, string itemName, Type itemType);

        // CheckServiceItemExists
        [Logic(LogicLevel.Controller)]
        bool CheckServiceItemExists(string itemName, Type itemType);

        // CheckServiceItemExists - GROUPNAME
        [Logic(LogicLevel.Controller)]
        bool CheckServiceItemExists(string itemName, string groupName, Type itemType);

        //////// new method for exchange hostedorganizations.cs
        [Logic(LogicLevel.Controller)]
        bool CheckServiceItemExists(int serviceId, string itemName, Type itemType);

        ////// AddPackageItem
        [GeneratedFacadeMethod(MemberKeys.Packages.AddPackageItem, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int AddPackageItem(ServiceProviderItem item);

        // UpdatePackageItem
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdatePackageItem, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int UpdatePackageItem(ServiceProviderItem item);

        // DetachPackageItem
        [GeneratedFacadeMethod(MemberKeys.Packages.DetachPackageItem, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int DetachPackageItem(int itemId);

        // MovePackageItem
        [GeneratedFacadeMethod(MemberKeys.Packages.MovePackageItem, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int MovePackageItem(int itemId, int destinationServiceId);

        // DeletePackageItem
        [GeneratedFacadeMethod(MemberKeys.Packages.DeletePackageItem, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int DeletePackageItem(int itemId);

        // UpdatePackageBandwidth
        [Logic(LogicLevel.Controller)]
        int UpdatePackageBandwidth(int packageId, string xml);

        /// <summary>
        /// Returns a ResourceGroup for an item id rather than for a package id.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageResourceGroupByServiceItemId, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        ResourceGroup GetPackageResourceGroupByServiceItemId(int itemId);

        // UpdatePackageDiskSpace
        [Logic(LogicLevel.Controller)]
        int UpdatePackageDiskSpace(int packageId, string xml);

        // InsertPackageDiskSpace
        [Logic(LogicLevel.Controller)]
        int InsertPackageDiskSpace(int packageId, int groupId, long diskSpace);

        // CreateServiceItemsList
        [Logic(LogicLevel.Controller)]
        List<ServiceProviderItem> CreateServiceItemsList(DataSet dsItems, int itemsTablePosition);
        #endregion

        #region Package Settings
        // GetPackageSettings
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageSettings, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        PackageSettings GetPackageSettings(int packageId, string settingsName);

        // UpdatePackageSettings
        [GeneratedFacadeMethod(MemberKeys.Packages.UpdatePackageSettings, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        int UpdatePackageSettings(PackageSettings settings);

        /// <summary>
        /// Takes a user and package pair and returns a bool.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        bool SetDefaultTopPackage(int userId, int packageId);
        #endregion

        #region Quotas

        ////// GetPackageQuota
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageQuota, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        QuotaValueInfo GetPackageQuota(int packageId, string quotaName);

        ////// GetPackageQuotaWithoutRefreshLicense
        [Logic(LogicLevel.Controller)]
        QuotaValueInfo GetPackageQuotaWithoutRefreshLicense(int packageId, string quotaName);

        //GetLicenseQuota
        [GeneratedFacadeMethod(MemberKeys.Packages.GetLicenseQuota, GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        QuotaValueInfo GetLicenseQuota(string quotaName);
        #endregion

        #region Summary Letters

        /// <summary>
        /// Uses a params array, so callers may pass any number of addresses. Passing none gives the
        /// method an empty array.
        /// </summary>
        string BuildMessageBccField(params string[] bccAddresses);


        // SendAccountSummaryLetter
        [Logic(LogicLevel.Controller)]
        int SendAccountSummaryLetter(int userId, string to, string bcc, bool signup);

        // SendPackageSummaryLetter
        // change in MyDocumentsOnly.cs
        [Logic(LogicLevel.Controller)]
        int SendPackageSummaryLetter(int packageId, bool signup);

        /// <summary>
        /// Adds to, bcc and sendCc to the two-argument overload above, which takes only packageId
        /// and signup.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        int SendPackageSummaryLetter(int packageId, string to, string bcc, bool signup, bool sendCc);


        // GetEvaluatedPackageTemplateBody
        [Logic(LogicLevel.Controller)]
        string GetEvaluatedPackageTemplateBody(int packageId, bool signup);

        // GetEvaluatedAccountTemplateBody
        [Logic(LogicLevel.Controller)]
        string GetEvaluatedAccountTemplateBody(int userId, bool signup);

        // EvaluateUserPackageTempate
        [GeneratedFacadeMethod(MemberKeys.Packages.EvaluateUserPackageTempate, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        string EvaluateUserPackageTempate(int userId, int packageId, string template);

        // EvaluatePackageTempate
        [Logic(LogicLevel.Controller)]
        string EvaluatePackageTempate(int packageId, string template, bool signup, bool email);

        // EvaluateAccountTempate
        [Logic(LogicLevel.Controller)]
        string EvaluateAccountTempate(int userId, string template, bool signup, bool email);

        // EvaluateTemplate
        [Logic(LogicLevel.Controller)]
        string EvaluateTemplate(string template, Hashtable items);

        /// <summary>
        /// Same signature as EvaluateTemplate. Hashtable is non-generic, so item values come back
        /// as object and need casting.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        string EvaluateSignature(string template, Hashtable items);

        #endregion

        #region Bandwidth
        // GetPackagesBandwidthPaged
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackagesBandwidthPaged, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetPackagesBandwidthPaged(int userId, int packageId, DateTime startDate, DateTime endDate,
            string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Unlike GetPackagesBandwidthPaged, this takes no start or end date, only the user,
        /// package, sort and paging arguments.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackagesDiskspacePaged, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetPackagesDiskspacePaged(int userId, int packageId, string sortColumn, int startRow, int maximumRows);

        // GetPackageBandwidth
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageBandwidth, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetPackageBandwidth(int packageId, DateTime startDate, DateTime endDate);

        // GetPackageDiskspace
        [GeneratedFacadeMethod(MemberKeys.Packages.GetPackageDiskspace, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        [Logic(LogicLevel.Controller)]
        DataSet GetPackageDiskspace(int packageId);
        #endregion

        #region Usage Reports
        // GetOverusageSummaryReport
        [GeneratedFacadeMethod(MemberKeys.Packages.GetOverusageSummaryReport, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        OverusageReport GetOverusageSummaryReport(int userId, int packageId, DateTime startDate, DateTime endDate);

        // GetDiskspaceOverusageDetailsReport
        [GeneratedFacadeMethod(MemberKeys.Packages.GetDiskspaceOverusageDetailsReport, GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        OverusageReport GetDiskspaceOverusageDetailsReport(int userId, int packageId);

        /// <summary>
        /// Takes the same four arguments as GetOverusageSummaryReport. The disk-space details
        /// report above takes no date range and declares no AuditLog flag.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.GetBandwidthDetailsReport, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        [Logic(LogicLevel.Controller)]
        OverusageReport GetBandwidthDetailsReport(int userId, int packageId, DateTime startDate, DateTime endDate);
        #endregion 
        /// <summary>
        /// Regroups a flat item list into a Dictionary keyed by int, with each entry holding a list
        /// of the given items.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        Dictionary<int, List<ServiceProviderItem>> OrderServiceItemsByServices(List<ServiceProviderItem> items);

        /// <summary>
        /// Declares AuditLog and SecurityCheck but no Profiling flag.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.Packages.CheckResourceGroupExistsInHostingPlans, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck)]
        [Logic(LogicLevel.Controller)]
        bool CheckResourceGroupExistsInHostingPlans(string groupName);

        /// <summary>
        /// Takes nothing and returns nothing.
        /// </summary>
        [Logic(LogicLevel.Controller)]
        void UpdateServiceItemTypes();

        // To support old calls
        PackageSettings GetPackageSettingsRecord(int userId, int packageId, string settingsName);
        /// <summary>
        /// Same parameters and same excludeMSOQuotas default as GetPackageContext, but with no
        /// attributes.
        /// </summary>
        PackageContext GetCachedPackageContext(int packageId, bool excludeMSOQuotas = false);
        /// <summary>
        /// Returns a Task, so callers must await it to obtain the int.
        /// </summary>
        Task<int> GetDefaultPackageId(int userId);
        /// <summary>
        /// startDateTime is a nullable DateTime, so callers may pass null for it.
        /// </summary>
        Task<bool> GetPackageAddonsHistoryExistsForTicket(string ticketId, DateTime? startDateTime); 
    }
}
