/*
 * Mail model that reports how many distribution lists are empty in one organization. The
 * constructor sets a new UserInfo and an empty name, so 'user' and the organization name are
 * non-null even when the caller sets neither.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EmptyDistributionListsLetter : StatementModel
    {
        public EmptyDistributionListsLetter()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;
            NumberOfEmptyDistributionLists = 0;
        }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        public int NumberOfEmptyDistributionLists { get; set; }
    }
}
