/*
 * Lists per-organization charges for a system-wide limit warning, with period, percent, limit and
 * a total supplied by the caller.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class AzureSystemwideLimitWarningLetter : StatementModel
	{
		public class AzureSystemwideLimitWarningRecord
		{
			public string CompanyName { get; set; }

			public string SubscriptionFriendlyName { get; set; }

			public string OrganizationName { get; set; }

			public string Currency { get; set; }

			public double Summa { get; set; }
		}

		public UserInfoInternal User { get; set; }

		[ForeachStatement(Variable = "OrgData")]
		public List<AzureSystemwideLimitWarningRecord> OrgDatas { get; set; }

		public string Period { get; set; }

		public string Percent { get; set; }

		public string Limit { get; set; }

		/// <summary>
		/// Set separately, since nothing here sums OrgDatas into it, so the two can disagree.
		/// </summary>
		public double TotalSumma { get; set; }
		
		/// <summary>
		/// Starts OrgDatas empty so a letter built without records still has a list.
		/// </summary>
		public AzureSystemwideLimitWarningLetter()
		{
			OrgDatas = new List<AzureSystemwideLimitWarningRecord>();
		}
	}
}
