/*
 * Json.NET shape of tenant-wide SharePoint settings: sharing mode and domain lists, feature
 * switches, idle sign-out for unmanaged devices, default personal-site storage and the tenant time
 * zone. Switches and numbers are nullable, so a setting missing from the payload stays null. That
 * lets a caller tell "not returned" from false or zero, and leave unreturned settings alone.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
	public class SharePointTenantSettingsModel
	{
		[JsonProperty("sharingCapability")]
		public string SharingCapability { get; set; }

		[JsonProperty("sharingDomainRestrictionMode")]
		public string SharingDomainRestrictionMode { get; set; }

		/// <summary>
		/// Null when absent, which is not the same as an empty list.
		/// </summary>
		[JsonProperty("sharingAllowedDomainList")]
		public string[] SharingAllowedDomainList { get; set; }

		[JsonProperty("sharingBlockedDomainList")]
		public string[] SharingBlockedDomainList { get; set; }

		[JsonProperty("isResharingByExternalUsersEnabled")]
		public bool? IsResharingByExternalUsersEnabled { get; set; }

		[JsonProperty("isSiteCreationEnabled")]
		public bool? IsSiteCreationEnabled { get; set; }

		[JsonProperty("isSiteCreationUIEnabled")]
		public bool? IsSiteCreationUIEnabled { get; set; }

		[JsonProperty("isLoopEnabled")]
		public bool? IsLoopEnabled { get; set; }

		[JsonProperty("isUnmanagedSyncAppForTenantRestricted")]
		public bool? IsUnmanagedSyncAppForTenantRestricted { get; set; }

		/// <summary>
		/// Null when the payload has no such object. Its own fields are also nullable.
		/// </summary>
		[JsonProperty("idleSessionSignOutForUnmanagedDevices")]
		public SharePointIdleSessionSignOut IdleSessionSignOutForUnmanagedDevices { get; set; }

		/// <summary>
		/// In megabytes, as the JSON name states.
		/// </summary>
		[JsonProperty("personalSiteDefaultStorageLimitInMB")]
		public long? PersonalSiteDefaultStorageLimitInMB { get; set; }

		[JsonProperty("tenantDefaultTimezone")]
		public string TenantDefaultTimezone { get; set; }
	}

	public class SharePointIdleSessionSignOut
	{
		[JsonProperty("isEnabled")]
		public bool? IsEnabled { get; set; }

		/// <summary>
		/// Both thresholds are in seconds.
		/// </summary>
		[JsonProperty("warnAfterInSeconds")]
		public long? WarnAfterInSeconds { get; set; }

		[JsonProperty("signOutAfterInSeconds")]
		public long? SignOutAfterInSeconds { get; set; }
	}
}
