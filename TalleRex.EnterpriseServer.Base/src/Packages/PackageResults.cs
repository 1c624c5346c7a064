using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Packages
{
    /// <summary>Outcome of adding or updating a hosting space, plan or add-on.</summary>
    public class PackageResult
    {
        // The new space's id (or the plan's, add-on's), or a negative BusinessErrorCodes value.
        public int Result { get; set; }
    }

    /// <summary>A quota with its value in a plan or space (an offer line).</summary>
    public class DataSetQuotaValue
    {
        // A quota row of the GetHostingPlanQuotas / GetPackageQuotas results (Offers: the Mos.O.<OfferId> quotas, 60000-69999).
        public int QuotaId { get; set; }
        public int GroupId { get; set; }
        public string QuotaName { get; set; }
        public string QuotaDescription { get; set; }
        public int QuotaTypeId { get; set; }
        public int QuotaValue { get; set; }
        public int ParentQuotaValue { get; set; }
        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        public bool IsO365Addon { get; set; }
        public string O365UnitType { get; set; }
    }

    /// <summary>A resource group with its quotas.</summary>
    public class DataSetQuotaGroup
    {
        // A resource-group row of the same results with its quota rows.
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public List<DataSetQuotaValue> Quotas { get; set; } = new List<DataSetQuotaValue>();
    }

    /// <summary>A plan with its resource groups and quotas.</summary>
    public class HostingPlanContext
    {
        public QuotaValueInfo[] QuotasArray { get; set; }
    }

    /// <summary>Usage of one quota of a plan.</summary>
    public class HostingPlanQuotaUsage
    {
        // One space created from the plan and its usage of the quota (IPackageController.GetPlanQuotaUsage).
        public int PackageId { get; set; }
        public string PackageName { get; set; }
        public int UserId { get; set; }
        public int QuotaUsage { get; set; }
    }

    /// <summary>
    /// One stored state of a space's add-on (TalleRex.EnterpriseServer.Code Packages/Reports/CheckSpaceAddonsChangesReportLogic compares it
    /// with the PackageAddonInfo and lists the changes newest first, by ModifiedDate then Id).
    /// </summary>
    public class PackageAddonHistory
    {
        public int Id { get; set; }
        public int PackageAddonID { get; set; }
        public int PlanID { get; set; }
        public string AddonName { get; set; }
        public int Quantity { get; set; }
        public int StatusID { get; set; }
        public PackageAddonStatusEnum Status { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string Comments { get; set; }
        public bool EcommerceManaged { get; set; }
        public string Ticket { get; set; }
        // The entry's ActionId column and the name of the user who made the change (Migration 3037).
        public PackageAddonHistoryActionEnum Action { get; set; }
        public string ModifiedByFullName { get; set; }
    }

    /// <summary>A hosting add-on plan.</summary>
    public class HostingAddonInfo
    {
    }

    /// <summary>The plan of a space and its add-ons, in short.</summary>
    public class PackagePlanSummary
    {
        // The space, its plan and its add-ons (IPackageController.GetPackagePlanSummary).
        public int PackageId { get; set; }
        public string PackageName { get; set; }
        public int PlanId { get; set; }
        public string PlanName { get; set; }
        public PackageAddonInfo[] Addons { get; set; }
    }

    /// <summary>A type of service item (ServiceItemTypes table).</summary>
    public class ServiceProviderItemType
    {
        // The ServiceItemTypes columns (GetServiceItemType); TypeName is the item class's type name.
        public int ItemTypeId { get; set; }
        public int GroupId { get; set; }
        public string DisplayName { get; set; }
        public string TypeName { get; set; }
        public int TypeOrder { get; set; }
        public bool CalculateDiskspace { get; set; }
        public bool CalculateBandwidth { get; set; }
        public bool Suspendable { get; set; }
        public bool Disposable { get; set; }
        public bool Searchable { get; set; }
        public bool Importable { get; set; }
        public bool Backupable { get; set; }
    }

    /// <summary>A resource group (ResourceGroups table).</summary>
    public class ResourceGroup
    {
    }
}
