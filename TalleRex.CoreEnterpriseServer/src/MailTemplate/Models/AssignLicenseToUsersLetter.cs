/*
 * Adds an O365UserLicense value, License, to the members of UsersLogInfoLetter.
 */
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AssignLicenseToUsersLetter : UsersLogInfoLetter
    {
        public O365UserLicense License { get; set; }
    }
}
