/*
 * Declares the contract for hosting plans, add-ons, packages, package service items, quotas,
 * settings, templated letters and usage reports, addressed by integer user, package, plan,
 * service, server or item ids. Many reads come in pairs: a typed form returning PackageInfo or
 * ServiceProviderItem lists, and a Raw form returning a DataSet. CreateServiceItemsList takes a
 * DataSet and returns a typed list. Paged queries share string filter and sort columns and the
 * startRow and maximumRows pair. Many writes return an int or a PackageResult, and package
 * deletions accept an optional array of organization ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using TalleRex.Core.Common;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Reports;

namespace TalleRex.EnterpriseServer
{
    public interface IPackageController
    {
        /// <summary>
        /// inheritableByReseller is a nullable bool, so callers may pass null as well as true or
        /// false, while importAll is always required; GetHostingAddons takes the same three
        /// arguments.
        /// </summary>
        DataSet GetHostingPlans(int userId, bool? inheritableByReseller, bool importAll);
        DataSet GetHostingAddons(int userId, bool? inheritableByReseller, bool importAll);
        HostingPlanInfo GetHostingPlan(int planId);
        /// <summary>
        /// Unlike GetHostingPlan, this returns a HostingPlanContext for the plan id rather than a
        /// HostingPlanInfo.
        /// </summary>
        HostingPlanContext GetHostingPlanContext(int planId);
        DataSet GetHostingPlanQuotas(int packageId, int planId, int serverId);
        /// <summary>
        /// Takes both a userId and an ownerId, while the add-on counterpart takes only userId.
        /// </summary>
        List<HostingPlanInfo> GetUserAvailableHostingPlans(int userId, int ownerId);
        List<HostingPlanInfo> GetUserAvailableHostingAddons(int userId);
        int AddHostingPlan(HostingPlanInfo plan);
        PackageResult UpdateHostingPlan(HostingPlanInfo plan);
        int DeleteHostingPlan(int planId);
        void DistributePackageServices(int serverId);
        /// <summary>
        /// Each List-returning package read here has a DataSet-returning Raw counterpart with the
        /// same parameters: GetMyPackages with GetRawMyPackages, GetPackages with GetRawPackages,
        /// and GetPackagePackages with GetRawPackagePackages.
        /// </summary>
        List<PackageInfo> GetMyPackages(int userId);
        List<PackageInfo> GetPackages(int userId);
        DataSet GetNestedPackagesSummary(int packageId);
        List<PackageInfo> GetPackagePackages(int packageId, bool recursive);
        DataSet GetRawMyPackages(int userId);
        DataSet GetRawPackages(int userId);
        DataSet GetRawPackagePackages(int packageId, bool recursive);
        /// <summary>
        /// Every method with Paged in its name ends with startRow and maximumRows, preceded by a
        /// sortColumn string.
        /// </summary>
        DataSet GetPackagesPaged(int userId, string filterColumn, string filterValue, string sortColumn,
                                 int startRow, int maximumRows);
        /// <summary>
        /// Keyed by packageId rather than userId, and it adds int statusId, planId and serverId
        /// parameters to the filter and paging arguments of GetPackagesPaged.
        /// </summary>
        DataSet GetNestedPackagesPaged(int packageId, string filterColumn, string filterValue,
                                       int statusId, int planId, int serverId, string sortColumn,
                                       int startRow, int maximumRows);
        DataSet SearchServiceItemsPaged(int userId, int itemTypeId, string filterValue, string sortColumn,
                                                    int startRow, int maximumRows);
        /// <summary>
        /// Besides paging, this takes statusId and roleId, two further strings colType and
        /// fullType, and an onlyFind flag, and its parameter list ends with these rather than with
        /// the paging pair.
        /// </summary>
        DataSet GetSearchObject(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows, string colType, string fullType, bool onlyFind);
        /// <summary>
        /// Parameters here use PascalCase names and include PagedStored, a FilterColumns string,
        /// and ids for pool, server, status, plan, organization, package, role and user.
        /// </summary>
        DataSet GetSearchTableByColumns(
            string PagedStored, string FilterValue,
            int MaximumRows, bool Recursive, int PoolID,
            int ServerID, int StatusID, int PlanID,
            int OrgID, string ItemTypeName, string GroupName,
            int PackageID, string VPSType, int RoleID,
            int UserID, string FilterColumns
            );
        
        /// <summary>
        /// Both quota readers for a package return DataSets, while GetPackageQuotaUsage returns a
        /// single int for one quotaId.
        /// </summary>
        DataSet GetPackageQuotas(int packageId);
        DataSet GetPackageQuotasForEdit(int packageId);
        int GetPackageQuotaUsage(int packageId, int quotaId);

        PackageInfo GetPackage(int packageId);
        PackageContext GetPackageContext(int packageId);
        UserInfo GetPackageOwner(int packageId);

        /// <summary>
        /// Returns a PackageResult and takes a set of boolean create flags alongside the
        /// domainName, ftpAccountName and hostName strings.
        /// </summary>
        PackageResult AddPackageWithResources(int userId, int planId, string spaceName,
            int statusId, bool sendLetter, bool createResources, string domainName,
            bool createInstantAlias, bool createWebSite, bool createFtpAccount,
            string ftpAccountName, bool createMailAccount, string hostName);

        PackageResult AddPackage(int userId, int planId, string packageName,
            string packageComments, int statusId, DateTime purchaseDate, bool sendLetter);

        /// <summary>
        /// This overload of AddPackage adds a trailing signup flag, which the other overload lacks.
        /// </summary>
        PackageResult AddPackage(int userId, int planId, string packageName,
            string packageComments, int statusId, DateTime purchaseDate, bool sendLetter, bool signup);

        /// <summary>
        /// logging defaults to true when the argument is omitted.
        /// </summary>
        PackageResult UpdatePackage(PackageInfo package, bool logging = true);
        int UpdatePackageName(int packageId, string packageName, string packageComments);
        int UpdatePackageResellerData(int packageId, int parentPackageId, int planId);

        /// <summary>
        /// The delete methods differ in their defaults. DeletePackage leaves deleteSpaceDirectory
        /// false unless it is passed, and DeletePackageAll makes it true. Both default
        /// organizationIdsForLeaveO365Users to null. DeletePackages takes a list and requires both
        /// arguments explicitly.
        /// </summary>
        int DeletePackage(int packageId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = false);
        int DeletePackageAll(int packageId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true);
        int DeletePackages(List<PackageInfo> packages, int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory);
        /// <summary>
        /// ChangePackageStatus has an overload with a leading taskId string, and
        /// ChangePackagesStatus takes a list of packages with one status and one async flag.
        /// </summary>
        int ChangePackageStatus(int packageId, PackageStatus status, bool async);
        int ChangePackageStatus(string taskId, int packageId, PackageStatus status, bool async);
        int ChangePackagesStatus(List<PackageInfo> packages, PackageStatus status, bool async);

        /// <summary>
        /// Returns void, so no outcome reaches the caller through a return value.
        /// </summary>
        void ChangePackagesServiceAsync(PackageStatus status, List<PackageInfo> changedPackages);

        /// <summary>
        /// A reader and writer pair over a DateTime held per package id.
        /// </summary>
        DateTime GetPackageBandwidthUpdate(int packageId);
        void UpdatePackageBandwidthUpdate(int packageId, DateTime updateDate);
        void UpdatePackageHardQuota(int packageId);

        bool GetUserPackageAccess(int userId, int packageId);

        DataSet GetPackageAddons(int packageId);
        PackageAddonInfo GetPackageAddon(int packageAddonId);
        /// <summary>
        /// Add-on creation comes in two forms: by package id, add-on plan id and quantity, or from
        /// a PackageAddonInfo. Both return a PackageResult, while deletion by add-on id returns an
        /// int.
        /// </summary>
        PackageResult AddPackageAddonById(int packageId, int addonPlanId, int quantity);
        PackageResult AddPackageAddon(PackageAddonInfo addon);
        PackageResult UpdatePackageAddon(PackageAddonInfo addon);
        int DeletePackageAddon(int packageAddonId);

        DataSet GetSearchableServiceItemTypes();

        /// <summary>
        /// Service lookups take a groupName string;
        /// GetPackageServiceIDByParentPackageIdAndGroupName takes a parent package id in place of
        /// the package id.
        /// </summary>
        int GetPackageServiceId(int packageId, string groupName);
        List<int> GetPackageServices(int packageId);
        int GetPackageServiceIDByParentPackageIdAndGroupName(int parentPackageId, string groupName);

        List<ServiceProviderItem> GetPackageItemsByName(int packageId, string itemName);

        /// <summary>
        /// GetPackageItemsByType has four overloads that pair the required item Type with an
        /// optional groupName and recursive flag; GetPackageItemsByTypeInternal shares the fullest
        /// signature.
        /// </summary>
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, string groupName, Type itemType);
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, Type itemType);
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, Type itemType, bool recursive);
        List<ServiceProviderItem> GetPackageItemsByType(int packageId, string groupName, Type itemType, bool recursive);
        List<ServiceProviderItem> GetPackageItemsByTypeInternal(int packageId, string groupName, Type itemType, bool recursive);
        /// <summary>
        /// DataSet-returning counterparts of the typed item lookups, both taking recursive
        /// explicitly.
        /// </summary>
        DataSet GetRawPackageItemsByType(int packageId, Type itemType, bool recursive);
        DataSet GetRawPackageItemsByType(int packageId, string groupName, Type itemType, bool recursive);

        /// <summary>
        /// GetPackageItemsPaged overloads return ServiceItemsPaged and differ in whether groupName
        /// and recursive are supplied. GetRawPackageItemsPaged forms return a DataSet, and one of
        /// them also takes a serverId.
        /// </summary>
        ServiceItemsPaged GetPackageItemsPaged(int packageId, Type itemType, string filterColumn, string filterValue,
                                               string sortColumn, int startRow, int maximumRows);
        ServiceItemsPaged GetPackageItemsPaged(int packageId, Type itemType, bool recursive, string filterColumn, string filterValue,
                                               string sortColumn, int startRow, int maximumRows);
        DataSet GetRawPackageItemsPaged(int packageId, Type itemType, bool recursive, string filterColumn, string filterValue,
                                               string sortColumn, int startRow, int maximumRows);
        ServiceItemsPaged GetPackageItemsPaged(int packageId, string groupName, Type itemType, string filterColumn, string filterValue,
                                               string sortColumn, int startRow, int maximumRows);
        ServiceItemsPaged GetPackageItemsPaged(int packageId, string groupName, Type itemType, bool recursive, string filterColumn,
                                               string filterValue, string sortColumn, int startRow, int maximumRows);
        DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, bool recursive, string filterColumn,
                                        string filterValue, string sortColumn, int startRow, int maximumRows);
        DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, int serverId, bool recursive, string filterColumn,
                                        string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Counts are returned as int by item Type and groupName, with an overload that also takes
        /// serviceId.
        /// </summary>
        int GetServiceItemsCount(Type itemType, string groupName);
        int GetServiceItemsCount(Type itemType, string groupName, int serviceId);

        /// <summary>
        /// Package items come as a DataSet, a typed list or a Raw DataSet, and service items as a
        /// DataSet or a typed list.
        /// </summary>
        DataSet GetPackageItemsDataSet(int packageId);
        List<ServiceProviderItem> GetPackageItems(int packageId);
        DataSet GetRawPackageItems(int packageId);

        DataSet GetServiceItemsDataSet(int serviceId);
        List<ServiceProviderItem> GetServiceItems(int serviceId);
        
        List<ServiceProviderItemType> GetServiceItemTypes();
        ServiceProviderItemType GetServiceItemType(int itemTypeId);

        /// <summary>
        /// Takes service and package ids together with four independent bool flags.
        /// </summary>
        List<ServiceProviderItem> GetServiceItemsForStatistics(int serviceId, int packageId,
            bool calculateDiskspace, bool calculateBandwidth, bool suspendable, bool disposable);


        ServiceProviderItem GetPackageItem(int itemId);
        List<ServiceProviderItem> GetServicesItems();
        /// <summary>
        /// Name lookups require the item Type, and the second overload adds groupName.
        /// </summary>
        ServiceProviderItem GetPackageItemByName(int packageId, string itemName, Type itemType);
        ServiceProviderItem GetPackageItemByName(int packageId, string groupName, string itemName, Type itemType);

        int GetServiceItemsCountByNameAndServiceId(int serviceId, string groupName, string itemName, Type itemType);

        /// <summary>
        /// CheckServiceItemExists overloads take a name and Type, optionally with a groupName or a
        /// serviceId, and each returns a bool.
        /// </summary>
        bool CheckServiceItemExists(string itemName, Type itemType);
        bool CheckServiceItemExists(string itemName, string groupName, Type itemType);

        bool CheckServiceItemExists(int serviceId, string itemName, Type itemType);

        /// <summary>
        /// Item writes return an int; MovePackageItem takes a destinationServiceId as well as the
        /// item id.
        /// </summary>
        int AddPackageItem(ServiceProviderItem item);
        int UpdatePackageItem(ServiceProviderItem item);
        int DetachPackageItem(int itemId);
        int MovePackageItem(int itemId, int destinationServiceId);
        int DeletePackageItem(int itemId);

        /// <summary>
        /// Bandwidth and disk space updates take the package id and an xml string, while
        /// InsertPackageDiskSpace takes a group id and a long diskSpace.
        /// </summary>
        int UpdatePackageBandwidth(int packageId, string xml);
        ResourceGroup GetPackageResourceGroupByServiceItemId(int itemId);

        int UpdatePackageDiskSpace(int packageId, string xml);
        int InsertPackageDiskSpace(int packageId, int groupId, long diskSpace);

        /// <summary>
        /// Takes a DataSet and a table position and returns a list of ServiceProviderItem.
        /// </summary>
        List<ServiceProviderItem> CreateServiceItemsList(DataSet dsItems, int itemsTablePosition);

        PackageSettings GetPackageSettings(int packageId, string settingsName);
        int UpdatePackageSettings(PackageSettings settings);

        bool SetDefaultTopPackage(int userId, int packageId);

        /// <summary>
        /// Each quota reader returns QuotaValueInfo for a quota name, and GetLicenseQuota is the
        /// only one without a package id.
        /// </summary>
        QuotaValueInfo GetPackageQuota(int packageId, string quotaName);
        QuotaValueInfo GetPackageQuotaWithoutRefreshLicense(int packageId, string quotaName);
        QuotaValueInfo GetLicenseQuota(string quotaName);

        /// <summary>
        /// Because of params, callers may pass any number of addresses, including none, and receive
        /// one string.
        /// </summary>
        string BuildMessageBccField(params string[] bccAddresses);
        
        /// <summary>
        /// Letter and template methods pair ids with a signup flag, and the Evaluate methods return
        /// strings. EvaluateTemplate takes its values as a Hashtable.
        /// </summary>
        int SendAccountSummaryLetter(int userId, string to, string bcc, bool signup);
        int SendPackageSummaryLetter(int packageId, string to, string bcc, bool signup);
        string GetEvaluatedPackageTemplateBody(int packageId, bool signup);
        string GetEvaluatedAccountTemplateBody(int userId, bool signup);
        string EvaluateUserPackageTempate(int userId, int packageId, string template);
        string EvaluatePackageTempate(int packageId, string template, bool signup, bool email);
        string EvaluateAccountTempate(int userId, string template, bool signup, bool email);
        string EvaluateTemplate(string template, Hashtable items);

        /// <summary>
        /// Bandwidth reads take a startDate and endDate, and disk space reads take no dates.
        /// </summary>
        DataSet GetPackagesBandwidthPaged(int userId, int packageId, DateTime startDate, DateTime endDate, string sortColumn, int startRow, int maximumRows);
        DataSet GetPackagesDiskspacePaged(int userId, int packageId, string sortColumn, int startRow, int maximumRows);

        DataSet GetPackageBandwidth(int packageId, DateTime startDate, DateTime endDate);
        DataSet GetPackageDiskspace(int packageId);

        /// <summary>
        /// Report methods return OverusageReport; the summary and bandwidth forms take a date
        /// range, and the disk space form does not.
        /// </summary>
        OverusageReport GetOverusageSummaryReport(int userId, int packageId, DateTime startDate, DateTime endDate);
        OverusageReport GetDiskspaceOverusageDetailsReport(int userId, int packageId);
        OverusageReport GetBandwidthDetailsReport(int userId, int packageId, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Takes a flat item list and returns a Dictionary from int keys to item lists.
        /// </summary>
        Dictionary<int, System.Collections.Generic.List<ServiceProviderItem>>
            OrderServiceItemsByServices(System.Collections.Generic.List<ServiceProviderItem> items);

        bool CheckResourceGroupExistsInHostingPlans(string groupName);

        /// <summary>
        /// Takes a user id and an Action delegate, and returns nothing.
        /// </summary>
        void ExecuteBehalf(int userid, Action act);
    }
}
