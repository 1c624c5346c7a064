/*
 * Pairs an SMTP address string with a ProcessState; unlike the EWS options it carries no service,
 * callbacks or progress manager.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class ProcessMailboxOptions
    {
        public string SmtpAddress { get; set; }

        public ProcessState ProcessState { get; set; }
    }
}
