using System;

namespace TalleRex.Providers.Belnetia
{
	/// <summary>
	/// Public fields. DateCreated is non-nullable, so an unset value reads DateTime.MinValue.
	/// </summary>
	public class SitePolicy
	{
		public string PolicyId;
		public DateTime DateCreated;
		public string PolicyName;
		public bool LivePolicy;
		public bool PendingPolicy;
		public string PolicyDescription;
		public bool Deleted;
		public bool Canned;
		public bool DefaultSetting;
		public string PolicyType;
		public bool GlobalPolicy;
	}
}
