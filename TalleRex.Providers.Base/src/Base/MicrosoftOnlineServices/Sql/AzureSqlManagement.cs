/*
 * Json.NET shapes for Azure SQL management responses: a firewall rule's start and end IP, the list
 * of databases, a database's TDE state, and server auditing settings. One flat type, not mapped to
 * JSON, pairs a database name with its TDE state string.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Sql
{
	public class AzureSqlFirewallRuleProperties
	{
		/// <summary>
		/// Both ends of the range are kept as text. Nothing here checks their format or their
		/// order.
		/// </summary>
		[JsonProperty("startIpAddress")]
		public string StartIpAddress { get; set; }

		[JsonProperty("endIpAddress")]
		public string EndIpAddress { get; set; }
	}

	public class AzureSqlDatabases
	{
		[JsonProperty("value")]
		public AzureSqlDatabaseItem[] Items { get; set; }
	}

	public class AzureSqlDatabaseItem
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}

	public class AzureSqlTdeState
	{
		[JsonProperty("properties")]
		public AzureSqlTdeProperties Properties { get; set; }
	}

	public class AzureSqlTdeProperties
	{
		[JsonProperty("state")]
		public string State { get; set; }
	}

	/// <summary>
	/// Has no JSON attributes. Callers fill it from AzureSqlDatabaseItem.Name and
	/// AzureSqlTdeState.Properties.State, either of which may be null.
	/// </summary>
	public class AzureSqlDatabaseSecurityItem
	{
		public string Name { get; set; }
		public string TdeState { get; set; }
	}

	public class AzureSqlServerAuditingSettings
	{
		[JsonProperty("properties")]
		public AzureSqlServerAuditingProperties Properties { get; set; }
	}

	public class AzureSqlServerAuditingProperties
	{
		[JsonProperty("state")]
		public string State { get; set; }

		/// <summary>
		/// The flag and the retention days are nullable, so a field the response leaves out stays
		/// null instead of false or 0.
		/// </summary>
		[JsonProperty("isAzureMonitorTargetEnabled")]
		public bool? IsAzureMonitorTargetEnabled { get; set; }

		[JsonProperty("storageEndpoint")]
		public string StorageEndpoint { get; set; }

		[JsonProperty("retentionDays")]
		public int? RetentionDays { get; set; }
	}
}
