/*
 * Mail template model whose only own property is an organization name.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class WingowsAgentReportLetter : StatementModel
    {
        public string OrganizationName { get; set; }
    }
}
