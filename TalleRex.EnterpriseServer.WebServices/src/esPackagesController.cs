using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web.Http;
using TalleRex.EnterpriseServer; //PackageInfo
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for esPackages
    /// </summary>
    [RoutePrefix("esPackages")]
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")] 
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("")]
    public class esPackagesController : ApiController
    {
        private esPackages _service = new esPackages();

        [Route("GetHostingPlans/{userId}/{inheritableByReseller}/{importAll}")]
        [HttpGet]
        public DataSet GetHostingPlans(int userId, bool? inheritableByReseller, bool importAll)
        {
            return _service.GetHostingPlans(userId, inheritableByReseller, importAll);
        }

        [Route("GetHostingAddons/{userId}/{inheritableByReseller}/{importAll}")]
        [HttpGet]
        public DataSet GetHostingAddons(int userId, bool? inheritableByReseller, bool importAll)
        {
            return _service.GetHostingAddons(userId, inheritableByReseller, importAll);
        }

        [Route("GetHostingPlan/{planId}")]
        [HttpGet]
        public HostingPlanInfo GetHostingPlan(int planId)
        {
            return _service.GetHostingPlan(planId);
        }

        [Route("GetHostingPlanQuotas/{packageId}/{planId}/{serverId}")]
        [HttpGet]
        public DataSet GetHostingPlanQuotas(int packageId, int planId, int serverId)
        {
            return _service.GetHostingPlanQuotas(packageId, planId, serverId);
        }

        [Route("GetHostingPlanContext/{planId}")]
        [HttpGet]
        public HostingPlanContext GetHostingPlanContext(int planId)
        {
            return _service.GetHostingPlanContext(planId);
        }

        [Route("GetUserAvailableHostingPlans/{userId}/{ownerId}")]
        [HttpGet]
        public List<HostingPlanInfo> GetUserAvailableHostingPlans(int userId, int ownerId)
        {
            return _service.GetUserAvailableHostingPlans(userId, ownerId);
        }

        [Route("GetUserAvailableHostingAddons/{userId}")]
        [HttpGet]
        public List<HostingPlanInfo> GetUserAvailableHostingAddons(int userId)
        {
            return _service.GetUserAvailableHostingAddons(userId);
        }

        [Route("AddHostingPlan")]
        [MethodAccess("HostingPlans", RoleAccessType.Write)]
        [HttpPost]
        public int AddHostingPlan([FromBody] HostingPlanInfo plan)
        {
            return _service.AddHostingPlan(plan);
        }

        [Route("UpdateHostingPlan")]
        [MethodAccess("HostingPlans", RoleAccessType.Update)]
        [HttpPatch]
        public PackageResult UpdateHostingPlan([FromBody] HostingPlanInfo plan)
        {
            return _service.UpdateHostingPlan(plan);
        }

        [Route("DeleteHostingPlan/{planId}")]
        [HttpDelete]
        [MethodAccess("HostingPlans", RoleAccessType.Create | RoleAccessType.Update | RoleAccessType.Delete)]
        public int DeleteHostingPlan(int planId)
        {
            return _service.DeleteHostingPlan(planId);
        }

        [Route("CheckResourceGroupExistsInHostigPlans/{groupName}")]
        [HttpGet]
        public bool CheckResourceGroupExistsInHostigPlans(string groupName)
        {
            return _service.CheckResourceGroupExistsInHostigPlans(groupName);
        }

        [Route("AddHostingAddon")]
        [MethodAccess("HostingAddons", RoleAccessType.Write)]
        [HttpPost]
        public int AddHostingAddon([FromBody] HostingPlanInfo plan)
        {
            return _service.AddHostingAddon(plan);
        }

        [Route("UpdateHostingAddon")]
        [MethodAccess("HostingAddons", RoleAccessType.Update)]
        [HttpPatch]
        public PackageResult UpdateHostingAddon([FromBody] HostingPlanInfo plan)
        {
            return _service.UpdateHostingAddon(plan);
        }


        [Route("DeleteHostingAddon/{planId}")]
        [HttpDelete]
        [MethodAccess("HostingAddons", RoleAccessType.Create | RoleAccessType.Update | RoleAccessType.Delete)]
        public int DeleteHostingAddon(int planId)
        {
            return _service.DeleteHostingAddon(planId);
        }

        [Route("GetPackages/{userId}")]
        [HttpGet]
        public List<PackageInfo> GetPackages(int userId)
        {
            return _service.GetPackages(userId);
        }

        [Route("GetNestedPackagesSummary/{packageId}")]
        [HttpGet]
        public DataSet GetNestedPackagesSummary(int packageId)
        {
            return _service.GetNestedPackagesSummary(packageId);
        }

        [Route("GetRawPackages/{userId}")]
        [HttpGet]
        public DataSet GetRawPackages(int userId)
        {
            return _service.GetRawPackages(userId);
        }

        [Route("SearchServiceItemsPaged")]
        [HttpPost]
        public DataSet SearchServiceItemsPaged([FromBody] SearchServiceItemsPagedArgs body)
        {
            return _service.SearchServiceItemsPaged(body.userId, body.itemTypeId, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetSearchObject")]
        [HttpPost]
        public DataSet GetSearchObject([FromBody] GetSearchObjectArgs body)
        {
            return _service.GetSearchObject(body.userId, body.filterColumn, body.filterValue, body.statusId, body.roleId, body.sortColumn, body.startRow, body.maximumRows, body.colType, body.fullType);
        }

        [Route("GetSearchObjectQuickFind")]
        [HttpPost]
        public DataSet GetSearchObjectQuickFind([FromBody] GetSearchObjectQuickFindArgs body)
        {
            return _service.GetSearchObjectQuickFind(body.userId, body.filterColumn, body.filterValue, body.statusId, body.roleId, body.sortColumn, body.maximumRows, body.colType, body.fullType);
        }

        [Route("GetSearchTableByColumns")]
        [HttpPost]
        public DataSet GetSearchTableByColumns([FromBody] GetSearchTableByColumnsArgs body)
        {
            return _service.GetSearchTableByColumns(body.PagedStored, body.FilterValue, body.MaximumRows, body.Recursive, body.PoolID, body.ServerID, body.StatusID, body.PlanID, body.OrgID, body.ItemTypeName, body.GroupName, body.PackageID, body.VPSType, body.RoleID, body.UserID, body.FilterColumns);
        }

        [Route("GetPackagesPaged")]
        [HttpPost]
        public DataSet GetPackagesPaged([FromBody] GetPackagesPagedArgs body)
        {
            return _service.GetPackagesPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetNestedPackagesPaged")]
        [HttpPost]
        public DataSet GetNestedPackagesPaged([FromBody] GetNestedPackagesPagedArgs body)
        {
            return _service.GetNestedPackagesPaged(body.packageId, body.filterColumn, body.filterValue, body.statusId, body.planId, body.serverId, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetPackagePackages/{packageId}")]
        [HttpGet]
        public List<PackageInfo> GetPackagePackages(int packageId)
        {
            return _service.GetPackagePackages(packageId);
        }

        [Route("GetPackageServiceId/{packageId}/{groupName}")]
        [HttpGet]
        public int GetPackageServiceId(int packageId, string groupName)
        {
            return _service.GetPackageServiceId(packageId, groupName);
        }

        [Route("GetPackageServiceIDByParentPackageIdAndGroupName/{parentPackageId}/{groupName}")]
        [HttpGet]
        public int GetPackageServiceIDByParentPackageIdAndGroupName(int parentPackageId, string groupName)
        {
            return _service.GetPackageServiceIDByParentPackageIdAndGroupName(parentPackageId, groupName);
        }

        [Route("GetMyPackages/{userId}")]
        [HttpGet]
        public List<PackageInfo> GetMyPackages(int userId)
        {
            return _service.GetMyPackages(userId);
        }

        [Route("GetRawMyPackages/{userId}")]
        [HttpGet]
        public DataSet GetRawMyPackages(int userId)
        {
            return _service.GetRawMyPackages(userId);
        }

        [Route("GetPackage/{packageId}")]
        [HttpGet]
        public PackageInfo GetPackage(int packageId)
        {
            return _service.GetPackage(packageId);
        }

        [Route("GetPackageContext/{packageId}")]
        [HttpGet]
        public PackageContext GetPackageContext(int packageId)
        {
            return _service.GetPackageContext(packageId);
        }

        [Route("GetPackageQuotas/{packageId}")]
        [HttpGet]
        public DataSet GetPackageQuotas(int packageId)
        {
            return _service.GetPackageQuotas(packageId);
        }

        [Route("GetPackageQuotasForEdit/{packageId}")]
        [HttpGet]
        public DataSet GetPackageQuotasForEdit(int packageId)
        {
            return _service.GetPackageQuotasForEdit(packageId);
        }

        [Route("GetPackageQuotaUsage/{packageId}/{quotaId}")]
        [HttpGet]
        public int GetPackageQuotaUsage(int packageId, int quotaId)
        {
            return _service.GetPackageQuotaUsage(packageId, quotaId);
        }

        [Route("AddPackage")]
        [MethodAccess("SpaceHome", "edit_details", RoleAccessType.Write)]
        [HttpPost]
        public PackageResult AddPackage([FromBody] AddPackageArgs body)
        {
            return _service.AddPackage(body.userId, body.planId, body.packageName, body.packageComments, body.statusId, body.purchaseDate);
        }

        [Route("UpdatePackage")]
        [MethodAccess("SpaceHome", "edit_details", RoleAccessType.Update)]
        [HttpPatch]
        public PackageResult UpdatePackage([FromBody] PackageInfo package)
        {
            return _service.UpdatePackage(package);
        }

        [Route("UpdatePackageLiteral")]
        [MethodAccess("SpaceHome", "edit_details", RoleAccessType.Update)]
        [HttpPost]
        public PackageResult UpdatePackageLiteral([FromBody] UpdatePackageLiteralArgs body)
        {
            return _service.UpdatePackageLiteral(body.packageId, body.statusId, body.planId, body.purchaseDate, body.packageName, body.packageComments);
        }

        [Route("UpdatePackageName/{packageId}/{packageName}")]
        [MethodAccess("SpaceHome", "edit_details", RoleAccessType.Update)]
        [HttpPatch]
        public int UpdatePackageName(int packageId, string packageName, [FromBody] string packageComments)
        {
            return _service.UpdatePackageName(packageId, packageName, packageComments);
        }

        [Route("UpdatePackageResellerData/{packageId}/{parentPackageId}/{planId}")]
        [HttpPatch]
        public int UpdatePackageResellerData(int packageId, int parentPackageId, int planId)
        {
            return _service.UpdatePackageResellerData(packageId, parentPackageId, planId);
        }

        [Route("DeletePackage/{packageId}/{deleteSpaceDirectory}")]
        [MethodAccess("SpaceHome",RoleAccessType.Create | RoleAccessType.Update | RoleAccessType.Delete)]
        [HttpDelete]
        public int DeletePackage(int packageId, [FromBody] int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory)
        {
            return _service.DeletePackage(packageId, organizationIdsForLeaveO365Users, deleteSpaceDirectory);
        }

        [Route("ChangePackageStatus/{packageId}/{status}")]
        [MethodAccess("SpaceHome", RoleAccessType.Update)]
        [HttpPatch]
        public int ChangePackageStatus(int packageId, PackageStatus status)
        {
            return _service.ChangePackageStatus(packageId, status);
        }

        [Route("DistributePackageServices/{serverId}")]
        [HttpGet]
        public void DistributePackageServices(int serverId)
        {
            _service.DistributePackageServices(serverId);
        }

        [Route("EvaluateUserPackageTempate/{userId}/{packageId}")]
        [HttpPost]
        public string EvaluateUserPackageTempate(int userId, int packageId, [FromBody] string template)
        {
            return _service.EvaluateUserPackageTempate(userId, packageId, template);
        }

        [Route("GetPackageSettings/{packageId}/{settingsName}")]
        [HttpGet]
        public PackageSettings GetPackageSettings(int packageId, string settingsName)
        {
            return _service.GetPackageSettings(packageId, settingsName);
        }

        [Route("UpdatePackageSettings")]
        [HttpPatch]
        public int UpdatePackageSettings([FromBody] PackageSettings settings)
        {
            return _service.UpdatePackageSettings(settings);
        }

        [Route("SetDefaultTopPackage/{userId}/{packageId}")]
        [MethodAccess("SpaceHome",RoleAccessType.Update)]
        [HttpPatch]
        public bool SetDefaultTopPackage(int userId, int packageId)
        {
            return _service.SetDefaultTopPackage(userId, packageId);
        }

        [Route("GetPackageAddons/{packageId}")]
        [HttpGet]
        public DataSet GetPackageAddons(int packageId)
        {
            return _service.GetPackageAddons(packageId);
        }

        [Route("GetPackageAddon/{packageAddonId}")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Read)]
        [HttpGet]
        public PackageAddonInfo GetPackageAddon(int packageAddonId)
        {
            return _service.GetPackageAddon(packageAddonId);
        }
         

        [Route("AddPackageAddonById/{packageId}/{addonPlanId}/{quantity}")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Write)]
        [HttpPost]
        public PackageResult AddPackageAddonById(int packageId, int addonPlanId, int quantity)
        {
            return _service.AddPackageAddonById(packageId, addonPlanId, quantity);
        }

        [Route("AddPackageAddon")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Write)]
        [HttpPost]
        public PackageResult AddPackageAddon([FromBody] PackageAddonInfo addon)
        {
            return _service.AddPackageAddon(addon);
        }

        [Route("AddPackageAddonLiteral")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Write)]
        [HttpPost]
        public PackageResult AddPackageAddonLiteral([FromBody] AddPackageAddonLiteralArgs body)
        {
            return _service.AddPackageAddonLiteral(body.packageId, body.planId, body.quantity, body.statusId, body.purchaseDate, body.comments);
        }

        [Route("UpdatePackageAddon")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Update)]
        [HttpPatch]
        public PackageResult UpdatePackageAddon([FromBody] PackageAddonInfo addon)
        {
            return _service.UpdatePackageAddon(addon);
        }

        [Route("UpdatePackageAddonLiteral")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Update)]
        [HttpPost]
        public PackageResult UpdatePackageAddonLiteral([FromBody] UpdatePackageAddonLiteralArgs body)
        {
            return _service.UpdatePackageAddonLiteral(body.packageAddonId, body.planId, body.quantity, body.statusId, body.purchaseDate, body.comments);
        }

        [Route("DeletePackageAddon/{packageAddonId}")]
        [MethodAccess("SpaceHome", "edit_addon", RoleAccessType.Create | RoleAccessType.Update | RoleAccessType.Delete)]
        [HttpDelete]
        public int DeletePackageAddon(int packageAddonId)
        {
            return _service.DeletePackageAddon(packageAddonId);
        }

        [Route("GetSearchableServiceItemTypes")]
        [HttpGet]
        public DataSet GetSearchableServiceItemTypes()
        {
            return _service.GetSearchableServiceItemTypes();
        }

        [Route("GetRawPackageItemsByType/{packageId}/{itemTypeName}/{recursive}")]
        [HttpGet]
        public DataSet GetRawPackageItemsByType(int packageId, string itemTypeName, bool recursive)
        {
            return _service.GetRawPackageItemsByType(packageId, itemTypeName, recursive);
        }

        [Route("GetRawPackageItemsPaged")]
        [HttpPost]
        public DataSet GetRawPackageItemsPaged([FromBody] GetRawPackageItemsPagedArgs body)
        {
            return _service.GetRawPackageItemsPaged(body.packageId, body.groupName, body.typeName, body.serverId, body.recursive, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetRawPackageItems/{packageId}")]
        [HttpGet]
        public DataSet GetRawPackageItems(int packageId)
        {
            return _service.GetRawPackageItems(packageId);
        }

        [Route("DetachPackageItem/{itemId}")]
        [HttpGet]
        public int DetachPackageItem(int itemId)
        {
            return _service.DetachPackageItem(itemId);
        }

        [Route("MovePackageItem/{itemId}/{destinationServiceId}")]
        [HttpGet]
        public int MovePackageItem(int itemId, int destinationServiceId)
        {
            return _service.MovePackageItem(itemId, destinationServiceId);
        }

        [Route("GetPackageQuota/{packageId}/{quotaName}")]
        [HttpGet]
        public QuotaValueInfo GetPackageQuota(int packageId, string quotaName)
        {
            return _service.GetPackageQuota(packageId, quotaName);
        }

        [Route("GetLicenseQuota/{quotaName}")]
        [HttpGet]
        public QuotaValueInfo GetLicenseQuota(string quotaName)
        {
            return _service.GetLicenseQuota(quotaName);
        }

        [Route("SendAccountSummaryLetter")]
        [HttpPost]
        public int SendAccountSummaryLetter([FromBody] SendAccountSummaryLetterArgs body)
        {
            return _service.SendAccountSummaryLetter(body.userId, body.to, body.cc);
        }

        [Route("SendPackageSummaryLetter")]
        [HttpPost]
        public int SendPackageSummaryLetter([FromBody] SendPackageSummaryLetterArgs body)
        {
            return _service.SendPackageSummaryLetter(body.packageId, body.to, body.cc);
        }

        [Route("GetEvaluatedPackageTemplateBody/{packageId}")]
        [HttpGet]
        public string GetEvaluatedPackageTemplateBody(int packageId)
        {
            return _service.GetEvaluatedPackageTemplateBody(packageId);
        }

        [Route("GetEvaluatedAccountTemplateBody/{userId}")]
        [HttpGet]
        public string GetEvaluatedAccountTemplateBody(int userId)
        {
            return _service.GetEvaluatedAccountTemplateBody(userId);
        }

        [Route("AddPackageWithResources")]
        [HttpPost]
        public PackageResult AddPackageWithResources([FromBody] AddPackageWithResourcesArgs body)
        {
            return _service.AddPackageWithResources(body.userId, body.planId, body.spaceName, body.statusId, body.sendLetter, body.createResources, body.domainName, body.tempDomain, body.createWebSite, body.createFtpAccount, body.ftpAccountName, body.createMailAccount, body.hostName);
        }

        [Route("CreateUserWizard")]
        [HttpPost]
        public int CreateUserWizard([FromBody] CreateUserWizardArgs body)
        {
            return _service.CreateUserWizard(body.parentPackageId, body.username, body.password, body.roleId, body.firstName, body.lastName, body.email, body.secondaryEmail, body.htmlMail, body.sendAccountLetter, body.createPackage, body.planId, body.sendPackageLetter, body.domainName, body.tempDomain, body.createWebSite, body.createFtpAccount, body.ftpAccountName, body.createMailAccount, body.hostName, body.createZoneRecord);
        }

        [Route("GetPackagesBandwidthPaged")]
        [MethodAccess("BandwidthReport", RoleAccessType.Read)]
        [HttpPost]
        public DataSet GetPackagesBandwidthPaged([FromBody] GetPackagesBandwidthPagedArgs body)
        {
            return _service.GetPackagesBandwidthPaged(body.userId, body.packageId, body.startDate, body.endDate, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetPackagesDiskspacePaged")]
        [MethodAccess("DiskspaceReport", RoleAccessType.Read)]
        [HttpPost]
        public DataSet GetPackagesDiskspacePaged([FromBody] GetPackagesDiskspacePagedArgs body)
        {
            return _service.GetPackagesDiskspacePaged(body.userId, body.packageId, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetPackageBandwidth/{packageId}/{startDate}/{endDate}")]
        [HttpGet]
        [MethodAccess("BandwidthReport", RoleAccessType.Read)]
        public DataSet GetPackageBandwidth(int packageId, DateTime startDate, DateTime endDate)
        {
            return _service.GetPackageBandwidth(packageId, startDate, endDate);
        }

        [Route("GetPackageDiskspace/{packageId}")]
        [HttpGet]
        [MethodAccess("DiskspaceReport", RoleAccessType.Read)]
        public DataSet GetPackageDiskspace(int packageId)
        {
            return _service.GetPackageDiskspace(packageId);
        }

        [Route("GetOverusageSummaryReport")]
        [HttpPost]
        public DataSet GetOverusageSummaryReport([FromBody] GetOverusageSummaryReportArgs body)
        {
            return _service.GetOverusageSummaryReport(body.userId, body.packageId, body.startDate, body.endDate);
        }

        [Route("GetDiskspaceOverusageDetailsReport/{userId}/{packageId}")]
        [HttpGet]
        public DataSet GetDiskspaceOverusageDetailsReport(int userId, int packageId)
        {
            return _service.GetDiskspaceOverusageDetailsReport(userId, packageId);
        }

        [Route("GetBandwidthOverusageDetailsReport")]
        [HttpPost]
        public DataSet GetBandwidthOverusageDetailsReport([FromBody] GetBandwidthOverusageDetailsReportArgs body)
        {
            return _service.GetBandwidthOverusageDetailsReport(body.userId, body.packageId, body.startDate, body.endDate);
        }


        [FromBody]
        public class SearchServiceItemsPagedArgs
        {
            public int userId;
            public string filterValue { get; set; }
            public int itemTypeId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class GetSearchObjectArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public int statusId;
            public int roleId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public string colType { get; set; }
            public string fullType { get; set; }
        }

        [FromBody]
        public class GetSearchObjectQuickFindArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public int statusId;
            public int roleId;
            public string sortColumn { get; set; }
            public int maximumRows;
            public string colType { get; set; }
            public string fullType { get; set; }
        }

        [FromBody]
        public class GetSearchTableByColumnsArgs
        {
            public string PagedStored { get; set; }
            public string FilterValue { get; set; }
            public int MaximumRows;
            public bool Recursive;
            public int PoolID;
            public int ServerID;
            public int StatusID;
            public int PlanID;
            public int OrgID;
            public string ItemTypeName { get; set; }
            public string GroupName { get; set; }
            public int PackageID;
            public string VPSType { get; set; }
            public int RoleID;
            public int UserID;
            public string FilterColumns { get; set; }
        }

        [FromBody]
        public class GetPackagesPagedArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class GetNestedPackagesPagedArgs
        {
            public int packageId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public int statusId;
            public int planId;
            public int serverId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class AddPackageArgs
        {
            public int userId;
            public int planId;
            public string packageName { get; set; }
            public string packageComments { get; set; }
            public int statusId;
            public DateTime purchaseDate;
        }

        [FromBody]
        public class UpdatePackageLiteralArgs
        {
            public int packageId;
            public int statusId;
            public int planId;
            public DateTime purchaseDate;
            public string packageName { get; set; }
            public string packageComments { get; set; }
        }

        [FromBody]
        public class AddPackageAddonLiteralArgs
        {
            public int packageId;
            public int planId;
            public int quantity;
            public int statusId;
            public DateTime purchaseDate;
            public string comments { get; set; }
        }

        [FromBody]
        public class UpdatePackageAddonLiteralArgs
        {
            public int packageAddonId;
            public int planId;
            public int quantity;
            public int statusId;
            public DateTime purchaseDate;
            public string comments { get; set; }
        }

        [FromBody]
        public class GetRawPackageItemsPagedArgs
        {
            public int packageId;
            public string groupName { get; set; }
            public string typeName { get; set; }
            public int serverId;
            public bool recursive;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class SendAccountSummaryLetterArgs
        {
            public int userId;
            public string to { get; set; }
            public string cc { get; set; }
        }

        [FromBody]
        public class SendPackageSummaryLetterArgs
        {
            public int packageId;
            public string to { get; set; }
            public string cc { get; set; }
        }

        [FromBody]
        public class AddPackageWithResourcesArgs
        {
            public int userId;
            public int planId;
            public string spaceName { get; set; }
            public int statusId;
            public bool sendLetter;
            public bool createResources;
            public string domainName { get; set; }
            public bool tempDomain;
            public bool createWebSite;
            public bool createFtpAccount;
            public string ftpAccountName { get; set; }
            public bool createMailAccount;
            public string hostName { get; set; }
        }

        [FromBody]
        public class CreateUserWizardArgs
        {
            public int parentPackageId;
            public string username { get; set; }
            public string password { get; set; }
            public int roleId;
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string email { get; set; }
            public string secondaryEmail { get; set; }
            public bool htmlMail;
            public bool sendAccountLetter;
            public bool createPackage;
            public int planId;
            public bool sendPackageLetter;
            public string domainName { get; set; }
            public bool tempDomain;
            public bool createWebSite;
            public bool createFtpAccount;
            public string ftpAccountName { get; set; }
            public bool createMailAccount;
            public string hostName { get; set; }
            public bool createZoneRecord;
        }

        [FromBody]
        public class GetPackagesBandwidthPagedArgs
        {
            public int userId;
            public int packageId;
            public DateTime startDate;
            public DateTime endDate;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class GetPackagesDiskspacePagedArgs
        {
            public int userId;
            public int packageId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class GetOverusageSummaryReportArgs
        {
            public int userId;
            public int packageId;
            public DateTime startDate;
            public DateTime endDate;
        }

        [FromBody]
        public class GetBandwidthOverusageDetailsReportArgs
        {
            public int userId;
            public int packageId;
            public DateTime startDate;
            public DateTime endDate;
        }
    }
}
