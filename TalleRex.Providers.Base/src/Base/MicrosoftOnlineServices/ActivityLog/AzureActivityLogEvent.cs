/*
 * Maps one activity log entry from JSON through Newtonsoft attribute names. Timestamp, caller,
 * level, resource group, resource id and correlation id stay plain strings. Operation, status,
 * sub-status, resource type, event name and category each deserialize into an
 * AzureActivityLocalizableString.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;

public class AzureActivityLogEvent
{
	/// <summary>
	/// Kept as the raw JSON string, so any date parsing must happen wherever the event is read.
	/// </summary>
	[JsonProperty("eventTimestamp")]
	public string EventTimestamp { get; set; }

	[JsonProperty("caller")]
	public string Caller { get; set; }

	[JsonProperty("level")]
	public string Level { get; set; }

	[JsonProperty("resourceGroupName")]
	public string ResourceGroupName { get; set; }

	[JsonProperty("resourceId")]
	public string ResourceId { get; set; }

	[JsonProperty("correlationId")]
	public string CorrelationId { get; set; }

	[JsonProperty("operationName")]
	public AzureActivityLocalizableString OperationName { get; set; }

	[JsonProperty("status")]
	public AzureActivityLocalizableString Status { get; set; }

	[JsonProperty("subStatus")]
	public AzureActivityLocalizableString SubStatus { get; set; }

	[JsonProperty("resourceType")]
	public AzureActivityLocalizableString ResourceType { get; set; }

	[JsonProperty("eventName")]
	public AzureActivityLocalizableString EventName { get; set; }

	[JsonProperty("category")]
	public AzureActivityLocalizableString Category { get; set; }
}
