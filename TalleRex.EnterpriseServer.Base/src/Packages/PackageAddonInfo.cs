using System;

namespace TalleRex.EnterpriseServer.Base.Packages
{
	/// <summary>
	/// An add-on plan bought for a package, as the PackageAddons table holds it.
	/// </summary>
	[Serializable]
	public class PackageAddonInfo
	{
		public int PackageAddonId { get; set; }
		public int PackageId { get; set; }
		public int PlanId { get; set; }
		public int Quantity { get; set; }
		public DateTime PurchaseDate { get; set; }
		public int StatusId { get; set; }
		public string Comments { get; set; }
		public int ModifiedByUserId { get; set; }
		// The add-on's hosting plan name (the HostingPlans.PlanName column TalleRex.EnterpriseServer.Code's addon queries select; the portal's
		// add-on lists show it).
		public string PlanName { get; set; }
	}
}
