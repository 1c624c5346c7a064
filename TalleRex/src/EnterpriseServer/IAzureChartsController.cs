using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution.Azure;
using TalleRex.CoreEnterpriseServer.Base.ResourcesChart;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Chart data for spending. Every report takes a billing year, a billing month and a current
    /// day, so a caller can bound a partial month.
    /// </summary>
    public interface IAzureChartsController
    {
        /// <summary>
        /// Get burn rate data for organization or system level reports
        /// </summary>
        /// <param name="organizationItemId"></param>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <param name="currentDay"></param>
        /// <param name="isSystemLevelMode"></param>
        /// <param name="resourceGroups"></param>
        /// <param name="onCollecting"></param>
        /// <returns></returns>
        BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups, bool onCollecting);

        /// <summary>
        /// Get resources information with their cost
        /// </summary>
        /// <param name="organizationItemId"></param>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <param name="currentDay"></param>
        /// <param name="resourceCategory"></param>
        /// <param name="resourceGroup"></param>
        /// <param name="isSystemLevelMode"></param>
        /// <param name="resourceGroups"></param>
        /// <returns></returns>
        AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups);

        /// <summary>
        /// Get per day resource spending for billing year and month (system level report).
        /// </summary>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <param name="currentDay"></param>
        /// <param name="onCollecting"></param>
        /// <returns></returns>
        PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay, bool onCollecting);

        /// <summary>
        /// Get per day resource spending for billing year and month (organization level report).
        /// </summary>
        /// <param name="organizationItemId"></param>
        /// <param name="billingYear"></param>
        /// <param name="billingMonth"></param>
        /// <param name="currentDay"></param>
        /// <param name="isAdminReport"></param>
        /// <param name="resourceGroups"></param>
        /// <param name="onCollecting"></param>
        /// <returns></returns>
        PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, bool onCollecting);
    }
}
