/*
 * Contract for the ConnectWise sync logic. It has a general run driven by an input model, plus
 * separate runs that take overused mailboxes or SharePoint Online storage items and work with
 * ConnectWise tickets or opportunities. Each of those runs takes flags for creating items,
 * thresholds and an after-hours option. The contract also handles risky-user tickets and
 * per-organization settings.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces
{
    public interface IConnectWiseSyncTaskLogic
    {
        Task Run(ConnectWiseSyncTaskInputDataModel inputData);
        Task RunSyncOverusedMailboxes(List<MailboxesSpaceReportItemExcelModel> overusageMailboxes, UserInfo user, bool enableCreatingConnectwiseTickets, decimal usageThreshold, decimal autoCloseThreshold, bool skipAfterHours);
        Task RunSyncSharePointOnlineStorageOpportunities(List<SharePointOnlineStorageItem> items, int organizationItemId, int notificationPercentage, bool enableCreatingConnectwiseOpportunities);
        Task RunSyncSharePointOnlineStorageTickets(List<SharePointOnlineStorageItem> items, int rootPackageId, int organizationItemId, bool enableCreatingConnectwiseTickets, int autoCloseThreshold, bool skipAfterHours);
        /// <summary>
        /// The caller supplies the ConnectWise API client and the database context this operation
        /// works with, along with the report item and the input model.
        /// </summary>
        void CreateOrUpdateRiskyTicketWithTransaction(
            int orgId,
            ConnectWiseApiClient connectWiseApiClient,
            EnterpriseServerContext db,
            string riskDetectionAzureObjectId,
            ConnectWiseApiCreateTicketModel ticket,
            RiskDetectionType riskDetectionType,
            string riskEventId, ConnectWiseSyncTicketsInfoReportDataItem reportItem,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseSyncTaskInputDataModel inputData);
        /// <summary>
        /// Takes an organization id and a base settings model, and returns the settings for that
        /// organization.
        /// </summary>
        ConnectWisePolicySettingsModel GetConnectWiseSettingsForOrganization(int orgId, ConnectWisePolicySettingsModel connectWiseSettings);
        /// <summary>
        /// Looks up the risky user by Azure object id and applies it to an existing ticket id with
        /// a priority name. Returns a bool.
        /// </summary>
        bool AddRiskyUserForExistingTicket(int orgId, string azureObjectId, int existingTicketId, string priorityName);
    }
}
