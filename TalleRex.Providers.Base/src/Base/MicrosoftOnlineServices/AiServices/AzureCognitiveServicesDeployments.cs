/*
 * Wraps the JSON "value" array of Cognitive Services deployment items.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureCognitiveServicesDeployments
{
	[JsonProperty("value")]
	public AzureCognitiveServicesDeploymentItem[] Items { get; set; }
}
