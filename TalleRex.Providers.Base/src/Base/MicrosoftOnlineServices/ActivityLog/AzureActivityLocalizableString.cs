/*
 * JSON pair of "value" and "localizedValue" strings, reused by activity log event fields.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;

public class AzureActivityLocalizableString
{
	[JsonProperty("value")]
	public string Value { get; set; }

	[JsonProperty("localizedValue")]
	public string LocalizedValue { get; set; }
}
