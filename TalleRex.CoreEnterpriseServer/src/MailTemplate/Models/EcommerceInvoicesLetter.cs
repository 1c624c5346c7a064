/*
 * Data model deriving from StatementModel for an invoice letter that holds the recipient user and
 * the invoice number, company, contact, amount, terms and dates.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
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

		/// <summary>
		/// Date and DueDate are plain strings, so the caller formats them. Nothing ties DueDate to
		/// Terms.
		/// </summary>
		public string Date { set; get; }

		public string DueDate { get; set; }
	}
}
