/*
 * Reports a website availability check: the URL, a message and content text.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class CheckWebSiteAvailabilityLetter : StatementModel
    {
        public string Url { get; set; }
        public string Message { get; set; }
        public string Content { get; set; }
    }
}
