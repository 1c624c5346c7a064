/*
 * Action an automated active-user request asks for: Create 0, Update 1, Delete 2.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public enum AutomationActiveUserRequestType
    {
        Create,
        Update,
        Delete
    }
}
