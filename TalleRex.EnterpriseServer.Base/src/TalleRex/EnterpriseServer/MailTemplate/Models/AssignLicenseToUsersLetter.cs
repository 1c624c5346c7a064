/*
 * Extends UsersLogInfoLetter with one O365UserLicense property and inherits everything else.
 */
using System.ComponentModel;
using System.Web;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Templates.Attributes;
using IgnoreDataMemberAttribute = System.Runtime.Serialization.IgnoreDataMemberAttribute;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AssignLicenseToUsersLetter : UsersLogInfoLetter
    {
        public O365UserLicense License { get; set; }
    }
}
