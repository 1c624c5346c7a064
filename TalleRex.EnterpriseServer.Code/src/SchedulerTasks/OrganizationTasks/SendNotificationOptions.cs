/*
 * Property bag grouping a user, two addresses, a mailbox type, result text, item and account ids
 * and an archives link, with no logic or validation.
 */
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

public class SendNotificationOptions
{
    public TalleRex.EnterpriseServer.Base.Users.UserInfo User { get; set; }

    public string Email { get; set; }

    public string SmtpMailboxAddress { get; set; }

    public string MailboxType { get; set; }

    public string ResultInfo { get; set; }

    public int ItemId { get; set; }

    public int AccountId { get; set; }

    public string ArchivesLink { get; set; }
}
