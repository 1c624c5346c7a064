/*
 * Mail template model naming a user, an organization, a group and a manager for a notice about
 * adding a manager to an empty group.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AddManagerAsMemberOfEmptyGroupLetter : StatementModel
    {
        #region constructor
        /// <summary>
        /// Every property starts non-null: a new UserInfo and three empty strings.
        /// </summary>
        public AddManagerAsMemberOfEmptyGroupLetter()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;
            GroupName = string.Empty;
            Manager = string.Empty;
        }
        #endregion

        #region properties

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }
        public string OrganizationName { get; set; }
        public string GroupName { get; set; }
        public string Manager { get; set; }
        #endregion
    }
}
