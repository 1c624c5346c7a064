using System;

namespace TalleRex.EnterpriseServer.Base.Packages
{
	/// <summary>
	/// A hosting plan or add-on plan; Groups and Quotas carry the plan's resource groups and quota
	/// values when the plan is saved or shown.
	/// </summary>
	[Serializable]
	public class HostingPlanInfo
	{
		public int PlanId { get; set; }
		public int UserId { get; set; }
		public int PackageId { get; set; }
		public int ServerId { get; set; }
		public string PlanName { get; set; }
		public string PlanDescription { get; set; }
		public bool Available { get; set; }
		public bool IsAddon { get; set; }
		public decimal SetupPrice { get; set; }
		public decimal RecurringPrice { get; set; }
		public int RecurrenceLength { get; set; }
		public int RecurrenceUnit { get; set; }
		public HostingPlanGroupInfo[] Groups { get; set; }
		public HostingPlanQuotaInfo[] Quotas { get; set; }
	}
}
