using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Packages
{
	/// <summary>
	/// A package with its enabled resource groups and quota values, keyed by group name and by
	/// quota name (for example "EmailSecurity.Emails"), as the package controller hands it on.
	/// </summary>
	[Serializable]
	public class PackageContext
	{
		public PackageInfo Package { get; set; }

		// The lookups stay off the wire: the arrays carry the groups and quotas, and a client (the portal's
		// GetCachedPackageContext) builds the lookups from them.
		[Newtonsoft.Json.JsonIgnore]
		public Dictionary<string, HostingPlanGroupInfo> Groups { get; set; } = new Dictionary<string, HostingPlanGroupInfo>();

		[Newtonsoft.Json.JsonIgnore]
		public Dictionary<string, QuotaValueInfo> Quotas { get; set; } = new Dictionary<string, QuotaValueInfo>();

		private HostingPlanGroupInfo[] _groupsArray;
		private QuotaValueInfo[] _quotasArray;

		/// <summary>The groups as received, else those of the lookup.</summary>
		public HostingPlanGroupInfo[] GroupsArray
		{
			get { return _groupsArray ?? new List<HostingPlanGroupInfo>(Groups.Values).ToArray(); }
			set { _groupsArray = value; }
		}

		public QuotaValueInfo[] QuotasArray
		{
			get { return _quotasArray ?? new List<QuotaValueInfo>(Quotas.Values).ToArray(); }
			set { _quotasArray = value; }
		}

		[NonSerialized]
		private Dictionary<string, object> _cache;

		/// <summary>A value looked up once for this context (the portal keeps the context cached), kept under its key.</summary>
		public T Cache<T>(string key, Func<T> load)
		{
			if (_cache == null)
				_cache = new Dictionary<string, object>();
			object value;
			if (!_cache.TryGetValue(key, out value))
				_cache[key] = value = load();
			return (T)value;
		}
	}
}
