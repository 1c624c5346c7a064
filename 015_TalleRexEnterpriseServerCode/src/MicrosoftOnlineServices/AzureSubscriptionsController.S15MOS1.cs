using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // IAzureSubscriptionsController members no part holds (ported from the older generation's AzureSubscriptionsController).
    public partial class AzureSubscriptionsController
    {
        /// <summary>The interface's name for the suspend the cancel task runs (part 7).</summary>
        public Task SuspendAzurePlanAfterCancelAsync(int itemId, List<string> info) => SuspendAzurePlanAsync(itemId, info);

        public bool HasAzureEcInvoices(int organizationItemId) => _azureDataProvider.HasAzureEcInvoices(organizationItemId);

        /// <summary>
        /// The end of the newest collected usage record, in local time; itemId 0 means all organizations, null when none.
        /// Reads AzurePlanUtilizationRecords, the table this generation collects into (AddAzurePlanUtilizationRecord).
        /// </summary>
        public DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
        {
            using var db = _dbContextFactory.Create();
            var last = db.Database
                .SqlQuery<DateTime?>($"SELECT MAX(UsageEndTimeUtc) AS [Value] FROM AzurePlanUtilizationRecords WHERE {itemId} = 0 OR OrganizationItemId = {itemId}")
                .AsEnumerable()
                .FirstOrDefault();
            return last?.ToLocalTime();
        }

        /// <summary>
        /// Sets the lower bound on billed usage for every organization of the package that has a tenant and Azure settings;
        /// others are skipped without notice.
        /// </summary>
        public void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate)
        {
            foreach (var organization in _organizationController.Value.GetOrganizations(packageId, true))
            {
                OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                if (settings?.TenantId == null || settings.OrganizationAzureSettings == null)
                    continue;

                settings.OrganizationAzureSettings.MinUsageStartTime = minAzureBillingDate;
                _organizationController.Value.UpdateOrganizationO365Settings(organization.Id, settings);
            }
        }
    }
}
