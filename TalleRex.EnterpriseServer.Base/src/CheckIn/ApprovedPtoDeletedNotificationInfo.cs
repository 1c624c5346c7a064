using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The "ApprovedPtoDeletedNotification" letter's values for one authorizer: the deleted request's
    /// dates and reason, formatted for the letter.
    /// </summary>
    public class ApprovedPtoDeletedNotificationInfo : StatementModel
    {
        public string FirstName { get; set; }
        public string DisplayName { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string CancellationReason { get; set; }
        public string DeletedByDisplayName { get; set; }
        public string DeletedDateTime { get; set; }
    }
}
