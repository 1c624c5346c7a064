/*
 * Wraps the JSON "value" array of Cognitive Services account items.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureCognitiveServicesAccounts
{
	[JsonProperty("value")]
	public AzureCognitiveServicesAccountItem[] Items { get; set; }
}
