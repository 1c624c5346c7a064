/*
 * Adds the license being assigned to the users log letter model it extends.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AssignLicenseToUsersLetter : UsersLogInfoLetter
    {
        public O365UserLicense License { get; set; }
    }
}
