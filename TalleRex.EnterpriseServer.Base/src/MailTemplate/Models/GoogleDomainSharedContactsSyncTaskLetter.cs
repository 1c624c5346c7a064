/*
 * Mail model that reports how many users synced or failed to sync shared contacts for an
 * organization. Its constructor sets a new UserInfo under 'user', an empty organization name and
 * zero counts, so a letter built without further setup still has non-null values.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class GoogleDomainSharedContactsSyncTaskLetter : StatementModel
    {
        public GoogleDomainSharedContactsSyncTaskLetter()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;
            NumberOfUsersSuccessfullySynced = 0;
            NumberOfUsersFailedToSync = 0;
        }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        public int NumberOfUsersSuccessfullySynced { get; set; }

        public int NumberOfUsersFailedToSync { get; set; }
    }
}
#pragma warning restore 1591
