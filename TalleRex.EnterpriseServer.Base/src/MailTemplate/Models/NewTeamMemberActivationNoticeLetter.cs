/*
 * Announces a new team member's activation. ActivationDate is a ready-made string, and Manager
 * starts as an empty object, so Manager.FirstName can be read without a null check.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class NewTeamMemberActivationNoticeLetter : StatementModel
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string ActivationDate { get; set; }
    public string JobTitle { get; set; }
    public string Department { get; set; }
    public string Company { get; set; }
    public NewTeamMemberManagerInfo Manager { get; set; } = new();
}
