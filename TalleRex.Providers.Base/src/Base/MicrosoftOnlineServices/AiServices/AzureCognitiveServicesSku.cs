/*
 * Captures only the SKU object's "name" key, and other keys are ignored.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureCognitiveServicesSku
{
	[JsonProperty("name")]
	public string Name { get; set; }
}
