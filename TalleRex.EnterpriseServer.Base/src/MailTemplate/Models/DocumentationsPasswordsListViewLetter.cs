/*
 * Mail model that names a recipient user, a sender user and a link for viewing passwords, each
 * given a template name equal to its property name.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DocumentationsPasswordsListViewLetter : StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "Sender")]
        public UserInfo Sender { get; set; }

        [Statement(PropertyName = "ViewPasswordsLink")]
        public string ViewPasswordsLink { get; set; }
    }
}
#pragma warning restore 1591
