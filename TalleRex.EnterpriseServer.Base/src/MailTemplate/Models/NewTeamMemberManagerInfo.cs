/*
 * Manager details shown in the activation notice, holding only the first name.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class NewTeamMemberManagerInfo
{
    public string FirstName { get; set; }
}
