using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An approved PTO request that an administrator deleted, for the letter to the user's authorizers
    /// (PtoService.SendApprovedPtoDeletedNotification).
    /// </summary>
    public class ApprovedPtoDeletedNotificationData
    {
        public int UserId { get; set; }
        public string DisplayName { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string CancellationReason { get; set; }
        public int DeletedByUserId { get; set; }
        // UTC.
        public DateTime DeletedDateTime { get; set; }
    }
}
