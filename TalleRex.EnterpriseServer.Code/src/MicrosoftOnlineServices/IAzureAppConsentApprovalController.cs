/*
 * Declares approval handling for app consent requests. One call processes an organization's
 * requests under a package and schedule. Others list pending requests in pages, let a user approve
 * or deny with a comment, and look up or decide a request through a link code together with the
 * caller's IP address. CanUserApprove lets callers check a user against a request before calling
 * ApproveRequest or DenyRequest.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzureAppConsentApprovalController
    {
        void ProcessOrgConsentRequests(int orgItemId, string orgName, int packageId, int scheduleId);
        /// <summary>
        /// Paging takes a page size and index, one search column and input, and an orderBy string,
        /// and returns PagedData.
        /// </summary>
        Task<PagedData<AzureAppConsentApprovalRequestInfo>> GetPendingApprovalsPaged(
            int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy);
        Task<AzureAppConsentApprovalRequestInfo> GetApprovalRequest(int id);
        bool CanUserApprove(int requestId, int userId);
        void ApproveRequest(int requestId, int decidingUserId, string comment);
        void DenyRequest(int requestId, int decidingUserId, string comment);
        Task<AzureAppConsentApprovalRequestInfo> GetApprovalRequestByLink(string linkCode, string ipAddress);
        /// <summary>
        /// Reports its outcome as a string, while ApproveRequest and DenyRequest return nothing. It
        /// takes approve as a bool so one call covers both decisions.
        /// </summary>
        string DecideByLink(string linkCode, bool approve, string comment, string ipAddress);
    }
}
