using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public sealed class PamResponseData
    {
        public bool HasUserAccess { get; set; }
        /// <summary>
        /// Null when no status applies to the response.
        /// </summary>
        public PrivilegedAccessManagementRequestStatusEnum? AccessStatus { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Total number of pending requests across all permissions the user has access to.
        /// 0 if detection was not needed or a service call failed.
        /// </summary>
        public int TotalPendingCount { get; set; }

        /// <summary>
        /// Indicates whether TotalPendingCount is meaningful.
        /// False when detection was not requested or a service call failed.
        /// </summary>
        public bool CountsPendingRequests { get; set; }
    }
}
