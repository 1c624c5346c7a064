/*
 * Template model holding a user, a period, a percent and a limit as strings, a double total, and
 * per-organization records that the template loops as "OrgData".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using System.Collections.Generic;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
	using CoreTemplates.Attributes;

	public class AzureSystemwideLimitWarningLetter : StatementModel
    {
		public UserInfoInternal User { get; set; }

        /// <summary>
        /// Starts OrgDatas as an empty list, so records can be added right after construction.
        /// </summary>
        public AzureSystemwideLimitWarningLetter()
        {
            OrgDatas = new List<AzureSystemwideLimitWarningRecord>();
        }

		[ForeachStatement(Variable = "OrgData")]
        public List<AzureSystemwideLimitWarningRecord> OrgDatas { get; set; }

        public string Period { get; set; }

        public string Percent { get; set; }

        public string Limit { get; set; }

        public double TotalSumma { get; set; }

        /// <summary>
        /// One row of the "OrgData" loop, with company, subscription and organization names, a
        /// currency and a double amount.
        /// </summary>
        public class AzureSystemwideLimitWarningRecord
        {
            public string CompanyName { get; set; }

            public string SubscriptionFriendlyName { get; set; }

            public string OrganizationName { get; set; }

            public string Currency { get; set; }

            public double Summa { get; set; }
        }
    }
}
