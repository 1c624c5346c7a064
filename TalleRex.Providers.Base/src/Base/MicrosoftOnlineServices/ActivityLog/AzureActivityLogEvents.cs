/*
 * One page of events taken from the "value" array, with NextLink left null when the JSON omits
 * "nextLink".
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;

public class AzureActivityLogEvents
{
	[JsonProperty("value")]
	public AzureActivityLogEvent[] Items { get; set; }

	[JsonProperty("nextLink")]
	public string NextLink { get; set; }
}
