namespace TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline
{
	using System.Collections.Generic;

	/// <summary>
	/// Information about O365 SharePoint Online site collection.
	/// </summary>
	[System.Serializable]
	public class SharePointOnlineSiteCollection : TalleRex.Providers.Base.Common.ServiceProviderItem
	{
		/// <summary>
		/// Maximum storage space in the site collection.
		/// </summary>
		[Persistent]
		public long MaxSiteStorage { get; set; }

		/// <summary>
		/// Warning limit for storage space usage in the site collection.
		/// </summary>
		[Persistent]
		public long WarningStorage { get; set; }

		/// <summary>
		/// Name of site collection.
		/// </summary>
		public override string Name { get; set; }

		/// <summary>
		/// Id of datased item assosiated with service provider.
		/// </summary>
		[Persistent]
		public int OrganizationId { get; set; }
	
		/// <summary>
		/// Url of site collection.
		/// </summary>
		[Persistent]
		public string Url { get; set; }

		/// <summary>
		/// Login name of owner of site collections.
		/// </summary>
		[Persistent]
		public string OwnerLogin { get; set; }

		/// <summary>
		/// Diplay name of owner of site collections.
		/// </summary>
		[Persistent]
		public string OwnerName { get; set; }

		/// <summary>
		/// E-mail of owner of site collections.
		/// </summary>
		[Persistent]
		public string OwnerEmail { get; set; }

		/// <summary>
		/// Internal IP address of site collection.
		/// </summary>
		[Persistent]
		public string RootWebApplicationInteralIpAddress { get; set; }

		/// <summary>
		/// Fully qualified domain name (FQDN) for site collection.
		/// </summary>
		[Persistent]
		public string RootWebApplicationFQDN { get; set; }

		/// <summary>
		/// Language of site collection (Locale ID).
		/// </summary>
		[Persistent]
		public uint LocaleId { get; set; }

		/// <summary>
		/// Title of site collection.
		/// </summary>
		[Persistent]
		public string Title { get; set; }

		/// <summary>
		/// Description of site collection.
		/// </summary>
		[Persistent]
		public string Description { get; set; }

		/// <summary>
		/// Bandwidth usage for site collection (in kilobyte).
		/// </summary>
		[Persistent]
		public long Bandwidth { get; set; }

		/// <summary>
		/// Disk space usage for site collection.
		/// </summary>
		[Persistent]
		public long Diskspace { get; set; }

		/// <summary>
		/// The Id a site collection of this URL gets from the provider (the hash of its URL).
		/// </summary>
		public static int GetId(string url) => url.GetHashCode();
	}

	/// <summary>
	/// TotalRowCount is set independently of SiteCollections, so it need not equal that list's
	/// Count.
	/// </summary>
	[System.Serializable]
	public class SharePointOnlineSiteCollectionListPaged
	{
		public int TotalRowCount { get; set; }
		public List<SharePointOnlineSiteCollection> SiteCollections { get; set; }
	}

	
	/// <summary>
	/// DiskSpace here is a double, while SharePointOnlineSiteCollection.Diskspace is a long.
	/// Convert explicitly when moving values between them.
	/// </summary>
	[System.Serializable]
	public class SharePointOnlineSiteDiskSpace
	{
		public string Url { get; set; }
		public double DiskSpace { get; set; }
	}
}
