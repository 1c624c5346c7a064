/*
 * Outcome of an automated active-user request: Approved is 0, Rejected is 1.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public enum AutomationActiveUserRequestStatus
    {
        Approved,
        Rejected
    }
}
