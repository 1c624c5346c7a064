using System;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// A request to approve the admin consent of an Azure application in a customer's tenant, with its decision.
    /// </summary>
    public class AzureAppConsentApprovalRequestInfo
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public string CustomerName { get; set; }

        public string AppId { get; set; }

        public string DisplayName { get; set; }

        public string RequestingUser { get; set; }

        public string RequestedPermissions { get; set; }

        /// <summary>
        /// The stored status (AzureAppConsentApprovalStatus); 1 while pending.
        /// </summary>
        public byte Status { get; set; }

        public DateTime CreatedDateUtc { get; set; }

        public int? DecidedByUserId { get; set; }

        public string DecidedByName { get; set; }

        public DateTime? DecidedDateUtc { get; set; }

        public string DecisionComment { get; set; }
    }
}
