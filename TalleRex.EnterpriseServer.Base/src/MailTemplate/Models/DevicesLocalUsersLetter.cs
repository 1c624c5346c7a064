/*
 * Mail model with no members of its own beyond those of StatementModel.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DevicesLocalUsersLetter : StatementModel
    {
    }
}
#pragma warning restore 1591
