/*
 * Exposes Microsoft 365 backup, backup service app and Azure billing operations as POST actions on
 * the enterprise server controller. Each action carries a PeerRolesSecurity.Access attribute that
 * names a permission and a View or Full access level, then forwards its arguments to one of three
 * helper controllers. Backup, service-app and protected-item settings calls go to
 * _microsoftOnlineServicesController, rate cards, subscriptions and consumption reports go to
 * _azureSubscriptionsController, and charts go to _azureChartsController. A few actions add their
 * own checks through _securityContext: organization access before reading or updating backup
 * items, administrator status before admin-format reports, and hiding margin details in consumed
 * reports for non-administrators.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        #region Backup

        /// <summary>
        /// Read-only drill-down into one day's backup report, needing View access to AzureBackups;
        /// the AiExposed description is the text offered alongside the action.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.AzureBackups, RoleAccessType.View)]
        [AiExposed("Microsoft 365 (Azure) backup — Returns backup report objects for a specific date, filtered by result code, category, and metric. Use this to drill into the details of backup activity on a given day.")]
        public DataTable GetBackupReportObjectsByDate([UserId(AllowZero = true)] int? userId, DateTime date, int? result, int? category, BackupReportMetric metric)
        {
            // date is passed by ref, so the callee may change it, but any change stays local to
            // this action because only the DataTable is returned. BackupReportActorId is forwarded
            // along with the caller's filters.
            return _microsoftOnlineServicesController.GetBackupReportObjectsByDate(userId, ref date, result, category, metric, 
                BackupReportActorId);
        }

        /// <summary>
        /// Unlike the other backup reads, this action checks organization ownership itself before
        /// returning the item.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.AzureBackups, RoleAccessType.View)]
        [AiExposed]
        public AzureProtectedItem GetAzureBackupProtectedItem(int id)
        {
            // Resolves which organization item owns the protected item first, so access can be
            // checked before the item itself is loaded.
            var accountId = _microsoftOnlineServicesController.GetAzureBackupProtectedItemOrgItemId(id);

            // An unknown id (owner 0) and an organization the caller cannot access both return
            // null, so a caller cannot tell the two cases apart. Short-circuiting keeps
            // HasAccessToOrganization from being called with 0.
            if (accountId == 0 || !_securityContext.HasAccessToOrganization(accountId))
                return null;

            return _microsoftOnlineServicesController.GetAzureBackupProtectedItem(id);
        }

        /// <summary>
        /// Returns null when the helper reports no date; zero is accepted for userId through
        /// AllowZero.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.AzureBackups, RoleAccessType.View)]
        [AiExposed]
        public DateTime? GetLatestAzureBackupReportDate([UserId(AllowZero = true)] int? userId)
        {
            return _microsoftOnlineServicesController.GetLatestAzureBackupReportDate(userId, BackupReportActorId);
        }

        #endregion

        #region M365 Backup Service App
        /// <summary>
        /// Status reads need only View on M365BackupServiceApp, while the register, cancel and
        /// remove actions below require Full.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.M365BackupServiceApp, RoleAccessType.View)]
        [AiExposed]
        public M365BackupServiceAppStatus GetM365BackupServiceAppStatus([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetM365BackupServiceAppStatus(itemId);
        }

        /// <summary>
        /// authCode and redirectUri are forwarded untouched to the helper, together with the
        /// caller's confirmTakeover choice.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.M365BackupServiceApp, RoleAccessType.Full)]
        public M365BackupServiceAppStatus RegisterAndActivateM365BackupServiceApp(
            [OrgItemId] int itemId,
            string authCode,
            string redirectUri,
            bool confirmTakeover)
        {
            return _microsoftOnlineServicesController.RegisterAndActivateM365BackupServiceApp(
                itemId, authCode, redirectUri, confirmTakeover);
        }

        /// <summary>
        /// Needs Full access; serviceAppId identifies which app's takeover the helper cancels for
        /// the organization item.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.M365BackupServiceApp, RoleAccessType.Full)]
        public M365BackupServiceAppStatus CancelM365BackupServiceAppTakeover(
            [OrgItemId] int itemId,
            string authCode,
            string redirectUri,
            string serviceAppId)
        {
            return _microsoftOnlineServicesController.CancelM365BackupServiceAppTakeover(
                itemId, authCode, redirectUri, serviceAppId);
        }

        /// <summary>
        /// confirmRemoval is forwarded as given, and this action performs no check of its own on
        /// it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.M365BackupServiceApp, RoleAccessType.Full)]
        public M365BackupServiceAppStatus RemoveM365BackupServiceApp(
            [OrgItemId] int itemId,
            string serviceAppId,
            bool confirmRemoval)
        {
            return _microsoftOnlineServicesController.RemoveM365BackupServiceApp(
                itemId, serviceAppId, confirmRemoval);
        }
        #endregion

        #region Backup Protected Items Settings
        /// <summary>
        /// Reads the settings for one azureId within the organization item, needing View access to
        /// AzureBackups.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.AzureBackups, RoleAccessType.View)]
        [AiExposed]
        public AzureBackupsProtectedItemsSettings GetBackupProtectedItemsSettings([OrgItemId] int itemId, string azureId)
        {
            return _microsoftOnlineServicesController.GetBackupProtectedItemsSettings(itemId, azureId);
        }

        /// <summary>
        /// The organization to check comes from settings.ItemId in the request body rather than
        /// from an attributed parameter, so the access test is done here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.AzureBackups, RoleAccessType.Full)]
        public void UpdateBackupProtectedItemsSettings(AzureBackupsProtectedItemsSettings settings)
        {
            // A null body and an inaccessible organization raise the same exception, and both are
            // caught before any update is attempted.
            if (settings is null || !_securityContext.HasAccessToOrganization(settings.ItemId))
            {
                throw new UnauthorizedAccessException("Access to the account is denied.");
            }

            _microsoftOnlineServicesController.UpdateBackupProtectedItemsSettings(settings);
        }


        #endregion

        #region Azure Subscriptions


        /// <summary>
        /// Rate card queries are gated by CanApplyEditPackages rather than a billing permission.
        /// Paging uses startRowIndex and maximumRows, and the filter and sort strings are passed
        /// through unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanApplyEditPackages, RoleAccessType.View)]
        [AiExposed]
        public AzureBilling.MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            return _azureSubscriptionsController.GetAzureRateCadrMetersPaged(filterColumn, filterValue, filterAdditionalExpression, maximumRows, startRowIndex, sortColumn);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanApplyEditPackages, RoleAccessType.View)]
        [AiExposed]
        public AzureBilling.Rate[] GetAzureRateCardMeteRates(long meterId)
        {
            return _azureSubscriptionsController.GetAzureRateCardMeteRates(meterId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanApplyEditPackages, RoleAccessType.View)]
        [AiExposed]
        public AzureBilling.RateCard[] GetAzureRateCards()
        {
            return _azureSubscriptionsController.GetAzureRateCards();
        }

        /// <summary>
        /// Checks one organization item's eligibility through the subscriptions helper, with View
        /// access on CanApplyEditPackages.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanApplyEditPackages, RoleAccessType.View)]
        [AiExposed]
        public AzureBilling.AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.CheckAzureProductUpgradeEligibility(itemId);
        }

        /// <summary>
        /// A zero organizationItemId is accepted through AllowZero, together with the
        /// isSystemLevelMode flag.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        [AiExposed]
        public BurnRateData GetAzureBurnRateData([OrgItemId(AllowZero = true)] int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions)
        {
            // A null subscriptions array becomes an empty one before the call. The literal false
            // fills an extra helper parameter that callers cannot set.
            return _azureChartsController.GetAzureBurnRateData(organizationItemId, billingYear, billingMonth, currentDay, isSystemLevelMode,
                resourceGroups, false, subscriptions ?? []);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        [AiExposed]
        public AzureResourcesDataChart GetAzureCostByResourcesData([OrgItemId(AllowZero = true)] int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions)
        {
            return _azureChartsController.GetAzureCostByResourcesData(organizationItemId, billingYear, billingMonth, currentDay, resourceCategory, resourceGroup, isSystemLevelMode, resourceGroups, subscriptions);
        }

        /// <summary>
        /// Changing the minimum billing date is a write, so it needs Full access on CanEditAccount.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanEditAccount, RoleAccessType.Full)]
        public void SetMinAzureBillingDate([PackageId(false)] int packageId, DateTime minAzureBillingDate)
        {
            _azureSubscriptionsController.SetMinAzureBillingDate(packageId, minAzureBillingDate);
        }

        /// <summary>
        /// Needs only View on CanUseBillingStatistics even though the helper receives a target
        /// directory and file name.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        public void GenerateConsumptionReportFile([OrgItemId] int itemId, [PackageId(false)] int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
        {
            // Admin format is used only when it is both requested and the caller is an
            // administrator. For example, a non-administrator sending isAdminFormat = true has
            // false forwarded.
            _azureSubscriptionsController.GenerateConsumptionReportFile(itemId, packageId, directory, file, billingYear, billingMonth, isAdminFormat && _securityContext.IsAdministrator);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        public byte[] GenerateConsumptionReportData([OrgItemId] int itemId, [PackageId(false)] int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            // Same admin-format gating as the file variant, but the report comes back as a byte
            // array instead.
            return _azureSubscriptionsController.GenerateConsumptionReportData(itemId, packageId, billingYear, billingMonth, isAdminFormat && _securityContext.IsAdministrator);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        public byte[] GenerateAggregatedConsumptionReportData([OrgItemId] int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo)
        {
            return _azureSubscriptionsController.GenerateAggregatedConsumptionReportData(itemId, billingYearFrom, billingMonthFrom, billingYearTo, billingMonthTo);
        }

        /// <summary>
        /// Starts the aggregated report through the subscriptions helper and returns the int it
        /// yields, with userForNotification forwarded as given.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        public int RunGenerateAggregatedConsumptionReportDataTask([OrgItemId] int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, Base.Users.UserInfo userForNotification)
        {
            return _azureSubscriptionsController.RunGenerateAggregatedConsumptionReportDataTask(itemId, billingYearFrom, billingMonthFrom, billingYearTo, billingMonthTo, userForNotification);
        }

        /// <summary>
        /// Takes no organization parameter. The literal false fills the helper's last argument.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        [AiExposed]
        public PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay)
        {
            return _azureChartsController.GetAzurePerDayPerOrganizationData(billingYear, billingMonth, currentDay, false);
        }

        /// <summary>
        /// isAdminReport is forwarded as supplied, with no check against the caller's administrator
        /// status. The literal false fills a helper parameter that callers cannot set.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        [AiExposed]
        public PerDayStackData GetAzurePerDayPerResourceData([OrgItemId(AllowZero = true)] int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, string[] subscriptions)
        {
            return _azureChartsController.GetAzurePerDayPerResourceData(organizationItemId, billingYear, billingMonth, currentDay, isAdminReport, resourceGroups, false, subscriptions);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        [AiExposed]
        public ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, [OrgItemId] int organizationItemId)
        {
            // The helper's report is changed in place below for non-administrators before it is
            // returned.
            var report = _azureSubscriptionsController.GetAzureConsumedReport(billingYear, billingMonth, organizationItemId);

            // AccountType is tested as a bit flag, so any set Administrator bit skips the masking.
            if ((_securityContext.AccountType & TalleRex.Base.Access.PeerPermContext.Administrator) == 0)
            {
                //  hide the main margin, but keep the extra margin.
                foreach (var item in report.ReportItems.Where(i => (i.BillableItem != null)))
                {
                    // Each masked item gets a fresh BillableItem, so properties not copied here
                    // fall back to their defaults. For example, Price 100 with PriceWithMargin 120
                    // is returned as Price 120 and MarginPercent 0.
                    item.BillableItem = new TalleRex.EnterpriseServer.Base.Azure.BillableItem
                        {
                            Quantity = item.BillableItem.Quantity,
                            Price = item.BillableItem.PriceWithMargin,
                            MarginPercent = 0
                        };
                }
            }

            // Administrators receive the report exactly as the helper built it.
            return report;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanUseBillingStatistics, RoleAccessType.View)]
        [AiExposed]
        public DateTime? GetAzureUtilizationRecordsLastTime([OrgItemId(AllowZero = true)] int itemId)
        {
            return _azureSubscriptionsController.GetAzureUtilizationRecordsLastTime(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanManageUserAzureRoles, RoleAccessType.Full)]
        public void AssignRequiredRolesIfNotExists([OrgItemId] int itemId)
        {
            // The literal true is the second helper argument, which callers cannot change.
            _azureSubscriptionsController.AssignRequiredSubscriptionRolesIfNotExists(itemId, true);
        }

        /// <summary>
        /// subscriptionId is optional and forwarded as null when the caller omits it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CanAssignAzureRolesToUsers, RoleAccessType.Full)]
        public void AssignAzureRoleToUser([OrgItemId] int itemId, string userPrincipalName, string objectId, string roleName, string? subscriptionId = null)
        {
            _azureSubscriptionsController.AssignAzureRoleToUser(itemId, userPrincipalName, objectId, roleName, subscriptionId);
        }

        #endregion
    }
}
