/*
 * Holds the company name and a single billing-period date for an account statement letter, with
 * UserId marked IgnoreStatement as in the self-created letter models.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.Templates.Attributes;
using System;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AccountStatementLetter: StatementModel
    {
		[IgnoreStatement]
		public int UserId { get; set; }
        public string CompanyName { get; set; }
        public DateTime BillingPeriod { get; set; }
    }
}
