using System;

namespace TalleRex.EnterpriseServer.Base.Packages
{
	/// <summary>
	/// A resource group as enabled in a plan or a package context.
	/// </summary>
	[Serializable]
	public class HostingPlanGroupInfo
	{
		public int GroupId { get; set; }
		public string GroupName { get; set; }
		public bool Enabled { get; set; }
		public bool CalculateDiskSpace { get; set; }
		public bool CalculateBandwidth { get; set; }
	}
}
