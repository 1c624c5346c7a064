/*
 * Ties a MosSubscription to an Organization, together with an opportunity id, an assigned-license
 * count and an opportunity report.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models
{
	public class MosSubscriptionForOrg
	{
		public Organization Organization { get; set; }

		public MosSubscription Subscription { get; set; }

		public int OpportunityId { get; set; }

		public int AssignedLicenses { get; set; }

		/// <summary>
		/// Starts as an empty report so callers can set its fields without creating it first.
		/// </summary>
		public OpportunitiesReport.OpportunitiesReport Opportunity { get; set; } = new OpportunitiesReport.OpportunitiesReport();
	}
}
