/*
 * Declares the Azure applications contract. One group of calls gathers expiring and consented app
 * data and sends it as a notification. Another collects the applications catalog and consent
 * signals, either for all organizations or one organization through a proxy the caller provides.
 * The rest manage application groups, the catalog, per-tenant links and a dashboard, and produce
 * report files as byte arrays. The expiration and consented-app getters return the exact types the
 * send method takes, so their outputs feed it directly.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using System.Threading.Tasks;
using System.Collections.Generic;
using TalleRex.Providers.Base.ResultObjects;
using NodaTime;
using Microsoft.Kiota.Abstractions;
using TalleRex.Core.Server.Client;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzureApplicationsController
    {
        /// <summary>
        /// All arguments are required except organizationItemId, which defaults to 0.
        /// </summary>
        ApplicationExpiration[] GetApplicationsExpirationsReportData(int daysToExpire, string mailTo, bool testMode, IEnumerable<string> whiteList, bool skipAfterHours, int organizationItemId = 0);
        /// <summary>
        /// Takes the expiration data as an enumerable and the consented apps as a List. scheduleId
        /// and organizationItemId both default to 0.
        /// </summary>
        Task SendAppsExpirationNotifyMessage(IEnumerable<ApplicationExpiration> reportData, List<ConsentedAppReportItem> consentedAppsData, string mailTo, int scheduleId = 0, int organizationItemId = 0);
        List<ConsentedAppReportItem> GetConsentedAppsReportData(int organizationItemId = 0);

        void CollectApplicationsCatalog(int organizationItemId = 0);
        /// <summary>
        /// The caller passes the tenant id, a GDAP denial flag and a MicrosoftOnlineServicesProxy,
        /// so this call works through the caller's proxy rather than building one from the item id.
        /// </summary>
        void CollectOrgCatalog(
            int orgItemId,
            string orgName,
            string tenantId,
            bool customerDeniesGdap,
            MicrosoftOnlineServicesProxy mos);
        /// <summary>
        /// Takes the same inputs as CollectOrgCatalog except the organization name.
        /// </summary>
        void RefreshOrgConsentSignals(
            int orgItemId,
            string tenantId,
            bool customerDeniesGdap,
            MicrosoftOnlineServicesProxy mos);

        Task<PagedData<AzureApplicationGroupInfo>> GetApplicationGroupsPaged(int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy);
        Task<AzureApplicationGroupInfo> GetApplicationGroup(int id);
        /// <summary>
        /// Create and update take the group info and an optional applicationIds array that defaults
        /// to null. Create returns an int and update returns only a task.
        /// </summary>
        Task<int> CreateApplicationGroup(AzureApplicationGroupInfo info, int[] applicationIds = null);
        Task UpdateApplicationGroup(AzureApplicationGroupInfo info, int[] applicationIds = null);
        Task DeleteApplicationGroup(int id);
        /// <summary>
        /// The group to exclude is nullable and the application ids to exclude are optional, so
        /// callers may leave out either one. A free-form filter string sits after orderBy.
        /// </summary>
        Task<PagedData<AzureApplicationCatalogInfo>> GetApplicationCatalogPaged(
            int? excludeGroupId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy, string filter, int[] excludeApplicationIds = null);
        /// <summary>
        /// Risk level is a plain int, just as link status below is, so valid values depend on the
        /// caller.
        /// </summary>
        Task SetApplicationRiskLevel(int applicationId, int riskLevel);
        Task<AzureApplicationCustomerInfo[]> GetApplicationCustomers(int applicationId);
        Task<AzureApplicationGroupInfo[]> GetAllApplicationGroups();
        /// <summary>
        /// Takes the full set of group ids for one application in a single array.
        /// </summary>
        Task SetApplicationGroups(int applicationId, int[] groupIds);
        Task<PagedData<AzureApplicationTenantLinkInfo>> GetOrganizationApplicationsPaged(int orgItemId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy);
        Task SetApplicationLinkStatus(int linkId, int status);
        Task SetApplicationLinkJustification(int linkId, string justification);
        /// <summary>
        /// Maps a link id back to its organization item id, for callers that hold only the link.
        /// </summary>
        Task<int> GetApplicationLinkOrgItemId(int linkId);
        Task<AzureAppDashboardInfo> GetAppDashboard();
        /// <summary>
        /// Both report generators return raw bytes. One covers all customers, and the other takes a
        /// single organization item id.
        /// </summary>
        byte[] GenerateAllCustomersAppsReportFile();
        byte[] GenerateOrganizationAppsReportFile(int orgItemId);
    }
}
