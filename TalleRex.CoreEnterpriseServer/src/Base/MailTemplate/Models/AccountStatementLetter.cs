/*
 * Template model that adds a company name and a billing period to StatementModel; UserId is marked
 * with the IgnoreStatement attribute.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using System;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
	using CoreTemplates.Attributes;

	public class AccountStatementLetter : StatementModel
	{
		[IgnoreStatementAttribute]
		public int UserId { get; set; }

		public string CompanyName { get; set; }

		public DateTime BillingPeriod { get; set; }
	}
}
