/*
 * Declares Azure cost chart data queries. Each takes a billing year, month and current day, and
 * the per-organization ones also take an organization item id with optional resource group and
 * subscription filters. They return burn rate data, cost by resource, and per-day stacked data
 * either per organization or per resource.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzureChartsController
    {
        /// <summary>
        /// resourceGroups, recalculatingReportsRequired and subscriptions are optional, defaulting
        /// to null, false and null. The other chart calls that take group and subscription arrays
        /// require them.
        /// </summary>
        BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups = null, bool recalculatingReportsRequired = false, string[] subscriptions = null);
        /// <summary>
        /// Takes a single resourceCategory and resourceGroup in addition to the resourceGroups
        /// array. Both filters are passed positionally before isSystemLevelMode.
        /// </summary>
        AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions);
        /// <summary>
        /// Has no organization id or filters and adds an onCollecting flag.
        /// </summary>
        PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay, bool onCollecting);
        /// <summary>
        /// Takes isAdminReport where the burn rate and cost calls take isSystemLevelMode. It also
        /// takes an onCollecting flag between the group and subscription arrays.
        /// </summary>
        PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, bool onCollecting, string[] subscriptions);
    }
}
