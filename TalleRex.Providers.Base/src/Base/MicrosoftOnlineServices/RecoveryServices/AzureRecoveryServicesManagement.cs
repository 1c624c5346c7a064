/*
 * Json.NET shapes for Azure Recovery Services responses: lists of backup jobs and vaults, the
 * details of each job, a vault's properties with its nested security settings, and a vault's
 * separate configuration document. Enum-like fields are plain strings, so any value the service
 * sends is kept as it is.
 */
using System;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices
{
	/// <summary>
	/// Azure Resource Manager wrapper for a collection of Recovery Services resources,
	/// e.g. the response of `GET {resource}/backupJobs`.
	/// </summary>
	public class AzureBackupJobs
	{
		/// <summary>
		/// Bound to the ARM "value" array. It stays null if the response has no such member.
		/// </summary>
		[JsonProperty("value")]
		public AzureBackupJobItem[] Items { get; set; }
	}

	public class AzureBackupJobProperties
	{
		[JsonProperty("jobType")]
		public string JobType { get; set; }

		[JsonProperty("operation")]
		public string Operation { get; set; }

		[JsonProperty("status")]
		public string Status { get; set; }

		[JsonProperty("entityFriendlyName")]
		public string EntityFriendlyName { get; set; }

		[JsonProperty("backupManagementType")]
		public string BackupManagementType { get; set; }

		/// <summary>
		/// Nullable, so an absent or null timestamp stays null instead of DateTime.MinValue.
		/// </summary>
		[JsonProperty("startTime")]
		public DateTime? StartTime { get; set; }

		[JsonProperty("endTime")]
		public DateTime? EndTime { get; set; }
	}

	public class AzureRecoveryServicesVaults
	{
		[JsonProperty("value")]
		public AzureRecoveryServicesVaultItem[] Items { get; set; }
	}

	public class AzureRecoveryServicesVaultProperties
	{
		[JsonProperty("provisioningState")]
		public string ProvisioningState { get; set; }

		[JsonProperty("publicNetworkAccess")]
		public string PublicNetworkAccess { get; set; }

		/// <summary>
		/// The immutability state is reached through securitySettings, then immutabilitySettings,
		/// then state. Any level may be null when the response omits it, so callers must check each
		/// step.
		/// </summary>
		[JsonProperty("securitySettings")]
		public AzureRecoveryServicesSecuritySettings SecuritySettings { get; set; }
	}

	public class AzureRecoveryServicesSecuritySettings
	{
		[JsonProperty("immutabilitySettings")]
		public AzureRecoveryServicesImmutabilitySettings ImmutabilitySettings { get; set; }
	}

	public class AzureRecoveryServicesImmutabilitySettings
	{
		[JsonProperty("state")]
		public string State { get; set; }
	}

	/// <summary>
	/// The configuration document is separate from the vault properties. Its settings sit under the
	/// "properties" member.
	/// </summary>
	public class AzureRecoveryServicesVaultConfig
	{
		[JsonProperty("properties")]
		public AzureRecoveryServicesVaultConfigProperties Properties { get; set; }
	}

	public class AzureRecoveryServicesVaultConfigProperties
	{
		[JsonProperty("softDeleteFeatureState")]
		public string SoftDeleteFeatureState { get; set; }

		[JsonProperty("enhancedSecurityState")]
		public string EnhancedSecurityState { get; set; }

		[JsonProperty("storageModelType")]
		public string StorageModelType { get; set; }

		[JsonProperty("storageType")]
		public string StorageType { get; set; }

		[JsonProperty("storageTypeState")]
		public string StorageTypeState { get; set; }
	}
}
