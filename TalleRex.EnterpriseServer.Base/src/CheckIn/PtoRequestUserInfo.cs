using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The PTO letters' values ("PtoRequestApprovalNotification", "...ForUser", "...ForAuthorizers"): the request's
    /// dates and reason formatted for the letter, and for a decided request who decided it.
    /// </summary>
    public class PtoRequestUserInfo : StatementModel
    {
        public string FirstName { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string RequestDateTime { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Reason { get; set; }
        public string LinkToApprove { get; set; }
        public bool IsApproved { get; set; }
        public string AuthorizerFullName { get; set; }
    }
}
