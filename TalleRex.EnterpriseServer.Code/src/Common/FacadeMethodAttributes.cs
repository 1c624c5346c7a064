// Markers on the controller interfaces: which members are controller logic, and which get a generated
// facade method with audit logging, profiling and a security check. MemberKeys names each such member
// by "Group.Member", the key the facade's audit log and profiling record.
namespace TalleRex.EnterpriseServer.Code
{
    public enum LogicLevel
    {
        Controller,
        BackendController
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LogicAttribute(LogicLevel level) : Attribute
    {
        public LogicLevel Level { get; } = level;
    }

    [Flags]
    public enum GenerateFacadeMethod
    {
        None = 0,
        AuditLog = 1,
        Profiling = 2,
        SecurityCheck = 4
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class GeneratedFacadeMethodAttribute(string memberKey, GenerateFacadeMethod generate, bool flag = false) : Attribute
    {
        public string MemberKey { get; } = memberKey;

        public GenerateFacadeMethod Generate { get; } = generate;

        /// <summary>
        /// The third switch some members set; its meaning belongs to the facade generator, which is
        /// not part of this tree.
        /// </summary>
        public bool Flag { get; } = flag;
    }

    public static class MemberKeys
    {
        public static class Countries
        {
            public const string GetStatesByCountryId = "Countries.GetStatesByCountryId";
        }

        public static class FullBackup
        {
            public const string Backup = "FullBackup.Backup";
            public const string GetBackupItems = "FullBackup.GetBackupItems";
        }

        public static class FullImport
        {
            public const string GetImportableItemTypes = "FullImport.GetImportableItemTypes";
            public const string GetImportableItems = "FullImport.GetImportableItems";
            public const string ImportItems = "FullImport.ImportItems";
        }

        public static class Packages
        {
            public const string AddHostingPlan = "Packages.AddHostingPlan";
            public const string AddPackage = "Packages.AddPackage";
            public const string AddPackageAddon = "Packages.AddPackageAddon";
            public const string AddPackageAddonById = "Packages.AddPackageAddonById";
            public const string AddPackageItem = "Packages.AddPackageItem";
            public const string AddonExceedsQuota = "Packages.AddonExceedsQuota";
            public const string ChangePackageStatus = "Packages.ChangePackageStatus";
            public const string ChangePackagesStatus = "Packages.ChangePackagesStatus";
            public const string CheckResourceGroupExistsInHostingPlans = "Packages.CheckResourceGroupExistsInHostingPlans";
            public const string DeleteHostingPlan = "Packages.DeleteHostingPlan";
            public const string DeletePackage = "Packages.DeletePackage";
            public const string DeletePackageAddon = "Packages.DeletePackageAddon";
            public const string DeletePackageAddonAsOperator = "Packages.DeletePackageAddonAsOperator";
            public const string DeletePackageAll = "Packages.DeletePackageAll";
            public const string DeletePackageItem = "Packages.DeletePackageItem";
            public const string DeleteSimilarPackageAddonsAsOperator = "Packages.DeleteSimilarPackageAddonsAsOperator";
            public const string DetachPackageItem = "Packages.DetachPackageItem";
            public const string EvaluateUserPackageTempate = "Packages.EvaluateUserPackageTempate";
            public const string GetBandwidthDetailsReport = "Packages.GetBandwidthDetailsReport";
            public const string GetDiskspaceOverusageDetailsReport = "Packages.GetDiskspaceOverusageDetailsReport";
            public const string GetHostingAddOnCustomers = "Packages.GetHostingAddOnCustomers";
            public const string GetHostingAddons = "Packages.GetHostingAddons";
            public const string GetHostingPlan = "Packages.GetHostingPlan";
            public const string GetHostingPlanContext = "Packages.GetHostingPlanContext";
            public const string GetHostingPlanCustomers = "Packages.GetHostingPlanCustomers";
            public const string GetHostingPlanOffers = "Packages.GetHostingPlanOffers";
            public const string GetHostingPlanPackageId = "Packages.GetHostingPlanPackageId";
            public const string GetHostingPlanQuotas = "Packages.GetHostingPlanQuotas";
            public const string GetHostingPlanQuotasWithoutOffers = "Packages.GetHostingPlanQuotasWithoutOffers";
            public const string GetHostingPlans = "Packages.GetHostingPlans";
            public const string GetLicenseQuota = "Packages.GetLicenseQuota";
            public const string GetMyPackageIdsAsync = "Packages.GetMyPackageIdsAsync";
            public const string GetMyPackages = "Packages.GetMyPackages";
            public const string GetNestedPackagesPaged = "Packages.GetNestedPackagesPaged";
            public const string GetNestedPackagesSummary = "Packages.GetNestedPackagesSummary";
            public const string GetOverusageSummaryReport = "Packages.GetOverusageSummaryReport";
            public const string GetPackage = "Packages.GetPackage";
            public const string GetPackageAddon = "Packages.GetPackageAddon";
            public const string GetPackageAddonHistorySingleLatest = "Packages.GetPackageAddonHistorySingleLatest";
            public const string GetPackageAddons = "Packages.GetPackageAddons";
            public const string GetPackageAddonsArray = "Packages.GetPackageAddonsArray";
            public const string GetPackageAddonsHistory = "Packages.GetPackageAddonsHistory";
            public const string GetPackageAddonsList = "Packages.GetPackageAddonsList";
            public const string GetPackageBandwidth = "Packages.GetPackageBandwidth";
            public const string GetPackageContext = "Packages.GetPackageContext";
            public const string GetPackageDiskspace = "Packages.GetPackageDiskspace";
            public const string GetPackageIdsNoRecurse = "Packages.GetPackageIdsNoRecurse";
            public const string GetPackageItemsByName = "Packages.GetPackageItemsByName";
            public const string GetPackageOwnerId = "Packages.GetPackageOwnerId";
            public const string GetPackageQuota = "Packages.GetPackageQuota";
            public const string GetPackageQuotaUsage = "Packages.GetPackageQuotaUsage";
            public const string GetPackageResourceGroupByServiceItemId = "Packages.GetPackageResourceGroupByServiceItemId";
            public const string GetPackageSettings = "Packages.GetPackageSettings";
            public const string GetPackagesBandwidthPaged = "Packages.GetPackagesBandwidthPaged";
            public const string GetPackagesByIds = "Packages.GetPackagesByIds";
            public const string GetPackagesDiskspacePaged = "Packages.GetPackagesDiskspacePaged";
            public const string GetPlanQuotaUsage = "Packages.GetPlanQuotaUsage";
            public const string GetRawMyPackages = "Packages.GetRawMyPackages";
            public const string GetSelectedHostingPlanOffers = "Packages.GetSelectedHostingPlanOffers";
            public const string GetServiceItemType = "Packages.GetServiceItemType";
            public const string GetServiceItemTypes = "Packages.GetServiceItemTypes";
            public const string GetServiceItemsCount = "Packages.GetServiceItemsCount";
            public const string GetUserAvailableHostingPlans = "Packages.GetUserAvailableHostingPlans";
            public const string GetUserPackageAccess = "Packages.GetUserPackageAccess";
            public const string HasAvailableInheritableAddons = "Packages.HasAvailableInheritableAddons";
            public const string MovePackageItem = "Packages.MovePackageItem";
            public const string SearchServiceItemsPaged = "Packages.SearchServiceItemsPaged";
            public const string StorePackageAddonHistory = "Packages.StorePackageAddonHistory";
            public const string SwitchPackageService = "Packages.SwitchPackageService";
            public const string UpdateHostingPlan = "Packages.UpdateHostingPlan";
            public const string UpdatePackage = "Packages.UpdatePackage";
            public const string UpdatePackageAddon = "Packages.UpdatePackageAddon";
            public const string UpdatePackageAddonHistorySetNotificationProcessed = "Packages.UpdatePackageAddonHistorySetNotificationProcessed";
            public const string UpdatePackageItem = "Packages.UpdatePackageItem";
            public const string UpdatePackageName = "Packages.UpdatePackageName";
            public const string UpdatePackageSettings = "Packages.UpdatePackageSettings";
        }

        public static class PowerBi
        {
            public const string GetCustomers = "PowerBi.GetCustomers";
            public const string GetCustomersQuotasReport = "PowerBi.GetCustomersQuotasReport";
            public const string GetDevices = "PowerBi.GetDevices";
            public const string GetOrgUsers = "PowerBi.GetOrgUsers";
            public const string GetPackageAddons = "PowerBi.GetPackageAddons";
            public const string GetPackages = "PowerBi.GetPackages";
        }

        public static class States
        {
            public const string GetStatesByCountryId = "States.GetStatesByCountryId";
        }
    }
}
