/*
 * Letter model with a company name and a billing period held as a DateTime; UserId is marked
 * IgnoreStatement.
 */
using System;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AccountStatementLetter : StatementModel
    {
        [IgnoreStatementAttribute]
        public int UserId { get; set; }

        public string CompanyName { get; set; }

        public DateTime BillingPeriod { get; set; }
    }
}
