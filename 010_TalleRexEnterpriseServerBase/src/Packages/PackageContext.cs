using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Packages
{
	/// <summary>
	/// A package with its enabled resource groups and quota values, keyed by group name and by
	/// quota name (for example "EmailSecurity.Emails"), as the package controller hands it on.
	/// Written from its callers.
	/// </summary>
	[Serializable]
	public class PackageContext
	{
		public PackageInfo Package { get; set; }

		public Dictionary<string, HostingPlanGroupInfo> Groups { get; set; } = new Dictionary<string, HostingPlanGroupInfo>();

		public Dictionary<string, QuotaValueInfo> Quotas { get; set; } = new Dictionary<string, QuotaValueInfo>();

		public HostingPlanGroupInfo[] GroupsArray
		{
			get { return new List<HostingPlanGroupInfo>(Groups.Values).ToArray(); }
		}

		public QuotaValueInfo[] QuotasArray
		{
			get { return new List<QuotaValueInfo>(Quotas.Values).ToArray(); }
		}
	}
}
