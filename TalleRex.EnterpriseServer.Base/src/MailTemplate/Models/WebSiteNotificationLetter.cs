/*
 * Mail template model with a site name tagged "SiteName", an error result and extra info.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class WebSiteNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "SiteName")]
        public string SiteName { get; set; }
        public string ErrorResult { get; set; }
        public string Info { get; set; }
    }
}
