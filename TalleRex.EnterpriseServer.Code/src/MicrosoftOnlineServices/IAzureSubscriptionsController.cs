/*
 * Declares the broad Azure subscriptions contract. It covers offers, adding or attaching
 * subscriptions, plan ordering and upgrades, entitlements and cancellation, and plan utilization
 * records. It also covers rate cards, consumption reports and invoices, Azure AD Domain Services,
 * role assignments and OMS workspaces. Several operations come in pairs: a direct method and a
 * Run...Task method returning an int, or a base method and a V2 method. The paired members differ
 * in their parameter lists, so callers must check each signature. Utilization processing hands
 * each batch to a caller-supplied callback.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.Azure;
using System.IO;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using System.Threading.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Core.Server.Client;
using Rate = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzureSubscriptionsController
    {
        AzureOffer[] GetAzureOffers();
        AzureOffer GetAzureOffer(string offerId);
        /// <summary>
        /// Receives the offer object together with the id it had before, passed as a separate
        /// argument.
        /// </summary>
        ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore);
        /// <summary>
        /// logError is optional and defaults to true, as it does for
        /// AssignRequiredSubscriptionRolesIfNotExists.
        /// </summary>
        MosSubscription[] GetExistingAzureSubscriptions(int itemId, bool logError = true);
        ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId = "00000000-0000-0000-0000-000000000000");
        ResultObject OrderNewAzurePlan(int itemId, int userId);
        AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId);
        bool AzureProductUpgrade(int itemId);
        /// <summary>
        /// This and the other Run...Task methods return an int rather than the direct method's
        /// result. Their direct counterparts are SuspendAzurePlanAfterCancelAsync,
        /// UpdateAzureSubscriptionFriendlyName, GenerateAggregatedConsumptionReportData,
        /// RemoveAzureADDomainService and CreateAzureADDomainService.
        /// </summary>
        int RunAzureTransitionToAzurePlanTask(int itemId);
        PartnerSubscription GetCustomerAzureSubscription(int itemId);
        PartnerSubscription GetCustomerAzurePlanSubscription(int itemId);
        /// <summary>
        /// Unlike the two getters above, which return one PartnerSubscription per item, this takes
        /// a plan subscription id and returns an array.
        /// </summary>
        PartnerSubscription[] GetCustomerAzurePlanSubscriptionsById(int itemId, string azurePlanSubscriptionId);
        bool HasActiveAzureSubscriptions(int organizationItemId);
        LiveAzureEntitlement[] GetLiveAzureEntitlements(int itemId);
        AzureEntitlementsCancelResult CancelLiveAzureEntitlements(int itemId);
        int RunSuspendAzurePlanAfterCancelTask(int itemId);
        /// <summary>
        /// The caller owns and passes in the List&lt;string&gt; info along with the item id.
        /// </summary>
        Task SuspendAzurePlanAfterCancelAsync(int itemId, List<string> info);
        void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName);
        int RunChangeAzureSubscriptionFriendlyNameTask(int itemId, string friendlyName);
        /// <summary>
        /// Parameter order here is filterColumn, filterValue, filterAdditionalExpression,
        /// maximumRows, startRowIndex and sortColumn. This differs from the paged alert template
        /// call, which takes sortColumn before startRow and maximumRows.
        /// </summary>
        MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn);
        Rate[] GetAzureRateCardMeteRates(long meterId);
        RateCard[] GetAzureRateCards();
        /// <summary>
        /// Only the non-V2 methods accept useAdditionalSubscriptions, defaulting to false; the V2
        /// variants take only the package id or root package id.
        /// </summary>
        void UpdateAzurePlanUtilizationRecords(int packageId, bool useAdditionalSubscriptions = false);
        void UpdateAzurePlanUtilizationRecordsV2(int packageId);
        string[] GetAzurePlanSubscriptions(int itemId);
        bool SubscriptionIsAzurePlan(int itemId, string subscriptionId);
        /// <summary>
        /// For each batch the callback receives an int and an array of UtilizationRecordAzurePlan.
        /// taskName is passed along with the root package id.
        /// </summary>
        void ProcessAzurePlanUtilizationRecords(int rootPackageId, string taskName, Action<int, UtilizationRecordAzurePlan[]> action, bool useAdditionalSubscriptions = false);
        void ProcessAzurePlanUtilizationRecordsV2(int rootPackageId, string taskName, Action<int, UtilizationRecordAzurePlan[]> action);
        /// <summary>
        /// The two overloads both return a MemoryStream. This one builds from package, customer and
        /// billing period ids with isAdminFormat defaulting to true, while the other takes
        /// isAdminFormat first as a required flag together with ready ConsumedReport objects.
        /// </summary>
        MemoryStream GetOrganizationsAzureConsumedReportExcelData(int packageId, int customerItemId, int billingYear, int billingMonth, int billingPeriodStartDay, bool isAdminFormat = true);
        MemoryStream GetOrganizationsAzureConsumedReportExcelData(bool isAdminFormat, List<EnterpriseServer.Base.Azure.ConsumedReport> reports);
        EnterpriseServer.Base.Azure.ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId);
        byte[] GenerateAggregatedConsumptionReportData(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo);
        /// <summary>
        /// Takes the same range arguments as GenerateAggregatedConsumptionReportData plus a
        /// UserInfo to notify. It returns an int instead of bytes.
        /// </summary>
        int RunGenerateAggregatedConsumptionReportDataTask(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, Base.Users.UserInfo userForNotification);
        AggregatedConsumedReport GetAggregatedConsumptionReport(int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, int organizationItemId);
        /// <summary>
        /// customerItemId defaults to 0, while billingPeriodStartDay and packageId are required.
        /// </summary>
        List<EnterpriseServer.Base.Azure.ConsumedReport> GetAzureConsumedReports(int billingYear, int billingMonth, int billingPeriodStartDay, int packageId, int customerItemId = 0);
        /// <summary>
        /// Both margin calls take BurnRateData and return a sequence of doubles. One uses the
        /// actual figures and the other the forecast ones.
        /// </summary>
        IEnumerable<double> GetExtCostMarginsValues(EnterpriseServer.Base.Azure.BurnRateData burnRateData);
        IEnumerable<double> GetForecastExtCostMarginsValues(Base.Azure.BurnRateData burnRateData);
        int GetAzureBillingPeriodStartDay(int userId);
        /// <summary>
        /// Writes to a caller-given directory and file name, while GenerateConsumptionReportData
        /// returns the same kind of report as bytes.
        /// </summary>
        void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat);
        byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat);
        ResultObject SyncAzureCustomerBudget(int itemId);
        /// <summary>
        /// Returns a nullable DateTime, so callers must handle the null case.
        /// </summary>
        DateTime? GetAzureUtilizationRecordsLastTime(int itemId);
        int GetEcSubscriptionIdForOrganization(int organizationItemId);
        void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate);
        bool HasAzureEcInvoices(int organizationItemId);
        /// <summary>
        /// Returns invoices keyed by Organization, each with its own list of AzureEcInvoice.
        /// </summary>
        Dictionary<Organization, List<AzureEcInvoice>> CreateECommerceInvoices(int packageId, int organizationItemId);
        /// <summary>
        /// Groups the given records into lists keyed by DateTime, using billingPeriodStartDay to
        /// set the periods.
        /// </summary>
        Dictionary<DateTime, List<UtilizationRecordAzurePlan>> GroupAzurePlanUtilizationRecordsByPeriods(List<UtilizationRecordAzurePlan> utilizationRecords, int billingPeriodStartDay);
        byte[] GetDemoPdfDocument();
        Invoice GetAzureInvoice(int invoiceId, int userId);
        /// <summary>
        /// The create call takes ten strings including workloadSubnetName.
        /// RunAzureADDomainServiceCreateTask takes nine with no workloadSubnetName and places
        /// domainServiceSubnetAddressRange right after domainServiceSubnetName, so arguments cannot
        /// be copied positionally between them.
        /// </summary>
        ResultObject CreateAzureADDomainService(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);
        AzureResource GetAzureADDomainService(int itemId);
        /// <summary>
        /// Returns the organization's O365 settings and hands back a MicrosoftOnlineServicesProxy
        /// through the out parameter.
        /// </summary>
        OrganizationO365Settings CreateMicrosoftOnlineService(int itemId, out MicrosoftOnlineServicesProxy mos);
        ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup);
        AzureLocation[] GetAzureDomainServiceLocations(int itemId);
        AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName);
        AzureResourceGroup[] GetAzureResourceGroups(int itemId);
        AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName);
        /// <summary>
        /// The task variant of removal also takes the managed domain name, which
        /// RemoveAzureADDomainService does not.
        /// </summary>
        int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup);
        int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);
        bool AssignRequiredSubscriptionRolesIfNotExists(int itemId, bool logError = true);
        /// <summary>
        /// This and the three role calls below take an optional subscriptionId that defaults to
        /// null.
        /// </summary>
        void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = null);
        void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = null);
        AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId, string subscriptionId = null);
        AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId, string subscriptionId = null);
        void WriteErrorAndCompleteTask(Exception ex);
        /// <summary>
        /// Takes retention as an int number of days, an array of Windows event log names, and a
        /// SkuNameEnum value.
        /// </summary>
        ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku);
        ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName);
        AzureOMSWorkspace GetAzureOMSWorkspace(int itemId);
        AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(int itemId, string resourceGroupName, string workspaceName);
        /// <summary>
        /// The on flag sets one event log's state per call.
        /// </summary>
        void SetupAzureOmsWorkspaceEventLog(int itemId, string resourceGroupName, string workspaceName, string eventLog, bool on);
        AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId);
        AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName);
    }
}
