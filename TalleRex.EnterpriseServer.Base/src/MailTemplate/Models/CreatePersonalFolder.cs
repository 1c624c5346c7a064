/*
 * Reports a personal folder creation result with customer and user account names, exposed under
 * the names Customer and User.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class CreatePersonalFolder : StatementModel
    {
        [Statement(PropertyName = "Customer")]
        public string CustomerAccountNames { get; set; }
        [Statement(PropertyName = "User")]
        public string UserAccountNames { get; set; }
        public string Result { get; set; }
    }
}
