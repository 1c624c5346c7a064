using System;
using System.Collections.Generic;
using System.IO;

using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.EnterpriseServer.Data;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Contract for subscriptions, rate cards, utilization, invoicing, domain services, roles and
    /// workspaces, mostly keyed by an organization itemId.
    /// </summary>
    public interface IAzureSubscriptionsController
    {
        #region Azure Offers
        AzureOffer[] GetAzureOffers();

        AzureOffer GetAzureOffer(string offerId);

        /// <summary>
        /// offerIdBefore is the id the offer had before the update, so an update can also change
        /// the offer id.
        /// </summary>
        ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore);

        #endregion

        #region Azure Subscription

        MosSubscription[] GetExistingAzureSubscriptions(int itemId);

        MosSubscription[] GetAdditionalAzureSubscriptionsOnline(int itemId);

        /// <summary>
        /// subscriptionId is optional, so callers that only add by offer may omit it.
        /// </summary>
        ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId = "00000000-0000-0000-0000-000000000000");

        AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId);

        bool AzureProductUpgrade(int itemId);

        /// <summary>
        /// Returns an int from starting a task rather than waiting for the transition to finish.
        /// </summary>
        int RunAzureTransitionToAzurePlanTask(int itemId);

        ResultObject SetPermissionsToAzureSubscription(int itemId);

        ResultObject SuspendAzureSubscription(int itemId);

        /// <summary>
        /// The return type is spelled Subscriptionn. Use it as declared.
        /// </summary>
        Subscriptionn GetCustomerAzureSubscription(int itemId);

        void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName);

        #endregion

        #region Azure RateCard

        /// <summary>
        /// Updates the Azure rate cards
        /// </summary>
        /// <param name="packageId"></param>
        void UpdateAzureRateCards(int packageId);

        /// <summary>
        /// Updates the Azure rate cards
        /// </summary>
        /// <param name="packageId"></param>
        void UpdateAzureRateCards(int packageId, string currency, string region);

        /// <summary>
        /// Gets the Azure Ratecard Meters available
        /// </summary>
        MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn);

        /// <summary>
        /// Gets Azure Ratecard Meter Rates
        /// </summary>
        /// <param name="meterId"></param>
        Rate[] GetAzureRateCardMeteRates(long meterId);

        /// <summary>
        /// Gets the Azure Ratecards
        /// </summary>
        RateCard[] GetAzureRateCards();
        #endregion

        #region CreateOrUpdateAzureUtilizationRecords

        /// <summary>
        /// Updates the Azure Subscription Utilization records
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="startTimeUtc"></param>
        /// <param name="endTimeUtc"></param>
        /// <param name="utilizationGranularity"></param>
        /// <param name="useAdditionalSubscriptions"></param>
        void UpdateAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity utilizationGranularity, bool useAdditionalSubscriptions = false);

        /// <summary>
        /// Updates the Azure Plan Utilization records
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="useAdditionalSubscriptions"></param>
        void UpdateAzurePlanUtilizationRecords(int packageId, bool useAdditionalSubscriptions = false);

        /// <summary>
        /// Make utilization update requests for the time period when was broken the schedule task running to update records
        /// Limitations: 24 records for Hourly granularity
        /// No limitations for Daily
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="startTimeUtc"></param>
        /// <param name="endTimeUtc"></param>
        /// <param name="utilizationGranularity"></param>
        void RestoreMissedAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity utilizationGranularity);

        #endregion

        /// <summary>
        /// Processing Azure Utilization Records
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="startTimeUtc"></param>
        /// <param name="endTimeUtc"></param>
        /// <param name="utilizationGranularity"></param>
        /// <param name="taskName"></param>
        /// <param name="action"></param>
        void ProcessAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity utilizationGranularity, string taskName, Action<int, int, UtilizationRecord[]> action, bool useAdditionalSubscriptions = false);

        /// <summary>
        /// Get Azure Plan Subscription for organization or null
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        string GetAzurePlanSubscription(int itemId);

        /// <summary>
        /// Check if subscription is Azure Plan
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="subscriptionId"></param>
        /// <returns></returns>
        bool SubscriptionIsAzurePlan(int itemId, string subscriptionId);

        /// <summary>
        /// Processing Azure Plan Utilization Records
        /// </summary>
        /// <param name="rootPackageId"></param>
        /// <param name="taskName"></param>
        /// <param name="action"></param>
        void ProcessAzurePlanUtilizationRecords(int rootPackageId, string taskName, Action<int, UtilizationRecordAzurePlan[]> action, bool useAdditionalSubscriptions = false);

        /// <summary>
        /// Gets the Organization Azure Consumed Report as .xlsx file with Azure subscription details
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="customerItemId"></param>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <param name="billingPeriodStartDay"></param>
        /// <param name="isAdminFormat"></param>
        /// <returns></returns>
        MemoryStream GetOrganizationsAzureConsumedReportExcelData(int packageId, int customerItemId, int billingYear, int billingMonth, int billingPeriodStartDay, bool isAdminFormat = true);

        /// <summary>
        /// Overload that builds the workbook from reports the caller already has, with no data
        /// lookup.
        /// </summary>
        MemoryStream GetOrganizationsAzureConsumedReportExcelData(bool isAdminFormat, List<ConsumedReport> reports);

        /// <summary>
        /// Gets the Organization Azure Consumed Report for the billingMonth and billingYear
        /// </summary>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <returns></returns>
        ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId);

        /// <summary>
        /// Gets the Organization Azure Consumed Report for the billingMonth and billingYear
        /// </summary>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <returns></returns>
        List<ConsumedReport> GetAzureConsumedReports(int billingYear, int billingMonth, int billingPeriodStartDay, int packageId, int customerItemId = 0);

        #region Burn Rate Chart

        /// <summary>
        /// Is using Additional Subscriptins allowed
        /// </summary>
        /// <returns></returns>
        bool UseAdditionalSubscriptions();

        /// <summary>
        /// Both margin methods derive a sequence of doubles from a single set of burn rate data.
        /// </summary>
        IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData);

        IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData);

        #endregion

        int GetAzureBillingPeriodStartDay(int userId);

        /// <summary>
        /// Writes the report to a file given by directory and file name. The next method returns
        /// the same kind of report as bytes.
        /// </summary>
        void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat);

        byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat);

        ResultObject SyncAzureCustomerBudget(int itemId);

        /// <summary>
        /// Nullable, so no recorded time is reported as null rather than as a default date.
        /// </summary>
        DateTime? GetAzureUtilizationRecordsLastTime(int itemId);

        int GetEcSubscriptionIdForOrganization(int organizationItemId);

        void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate);

        /// <summary>
        /// The result is keyed by organization, and each organization holds its own list of
        /// invoices. forAzurePlan selects which kind of records to invoice.
        /// </summary>
        Dictionary<Organization, List<AzureEcInvoice>> CreateECommerceInvoices(int packageId, bool forAzurePlan);

        /// <summary>
        /// Groups records into billing periods keyed by a DateTime. billingPeriodStartDay sets
        /// where each period begins, so the same records group differently for different start
        /// days.
        /// </summary>
        Dictionary<DateTime, List<UtilizationRecord>> GroupAzureUtilizationRecordsByPeriods(List<UtilizationRecord> utilizationRecords, int billingPeriodStartDay);

        Dictionary<DateTime, List<UtilizationRecordAzurePlan>> GroupAzurePlanUtilizationRecordsByPeriods(List<UtilizationRecordAzurePlan> utilizationRecords, int billingPeriodStartDay);

        byte[] GetDemoPdfDocument();

        Invoice GetAzureInvoice(int invoiceId, int userId);

        ResultObject CreateAzureADDomainService(int itemId, string azureLocation, string managedDomain,
            string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace,
            string domainServiceSubnetName, string workloadSubnetName,
            string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);

        AzureResource GetAzureADDomainService(int itemId);

        /// <summary>
        /// Returns the settings and also hands back the created service through the out parameter.
        /// </summary>
        OrganizationO365Settings CreateMicrosoftOnlineService(int itemId, out MicrosoftOnlineServices mos);

        /// <summary>
        /// The parameter name is spelled Netwotk. The flag decides whether the network and resource
        /// group are removed too.
        /// </summary>
        ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup);

        AzureLocation[] GetAzureDomainServiceLocations(int itemId);

        AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName);

        AzureResourceGroup[] GetAzureResourceGroups(int itemId);

        AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName);

        /// <summary>
        /// Both Run methods return an int from starting a task instead of doing the work inline.
        /// </summary>
        int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup);

        /// <summary>
        /// Unlike the direct create method, the task variant takes no workload subnet name.
        /// </summary>
        int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain,
            string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace,
            string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);

        /// <summary>
        /// logError defaults to true, so failures are logged unless a caller turns that off.
        /// </summary>
        void AssignRequiredRolesIfNotExists(int itemId, bool logError = true);

        void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName);

        void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName);

        AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId);

        AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId);

        /// <summary>
        /// Takes only the exception, so it acts on whatever task is current.
        /// </summary>
        void WriteErrorAndCompleteTask(Exception ex);

        ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName,
            string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku);

        ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName);

        AzureOMSWorkspace GetAzureOMSWorkspace(int itemId);

        AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(int itemId, string resourceGroupName, string workspaceName);

        /// <summary>
        /// The on flag turns collection of one event log on or off.
        /// </summary>
        void SetupAzureOmsWorkspaceEventLog(int itemId, string resourceGroupName, string workspaceName, string eventLog, bool on);

        AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId);

        AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName);
    }
}
