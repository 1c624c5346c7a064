using System;

namespace TalleRex.EnterpriseServer.Base.Packages
{
	/// <summary>
	/// One hosting space (package) of a user, as the Packages table holds it (letters, quota
	/// reports and the package controller read it).
	/// </summary>
	[Serializable]
	public class PackageInfo
	{
		public int PackageId { get; set; }
		public int ParentPackageId { get; set; }
		public int UserId { get; set; }
		public string PackageName { get; set; }
		public string PackageComments { get; set; }
		public int ServerId { get; set; }
		public int StatusId { get; set; }
		public int PlanId { get; set; }
		public DateTime PurchaseDate { get; set; }
		public bool OverrideQuotas { get; set; }
		// The space its user opens first (Packages.DefaultTopPackage).
		public bool DefaultTopPackage { get; set; }
	}
}
