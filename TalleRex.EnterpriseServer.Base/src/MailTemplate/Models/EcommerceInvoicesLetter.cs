/*
 * Mail model for an invoice notice: a user id marked IgnoreStatement, a UserInfoInternal under
 * 'user', and the invoice number, company, contact, decimal amount, integer terms, and the dates
 * as preformatted strings.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EcommerceInvoicesLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string Number { get; set; }

        public string Company { get; set; }

        public string PrimaryContact { get; set; }

        public decimal Amount { get; set; }

        public int Terms { get; set; }

        public string Date { get; set; }

        public string DueDate { get; set; }
    }
}
