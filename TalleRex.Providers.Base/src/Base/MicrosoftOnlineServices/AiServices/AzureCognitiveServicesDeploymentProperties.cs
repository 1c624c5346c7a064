/*
 * Properties of one Cognitive Services deployment: a nested model object plus RaiPolicyName and
 * ProvisioningState strings, all bound by JsonProperty names.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureCognitiveServicesDeploymentProperties
{
	[JsonProperty("model")]
	public AzureCognitiveServicesDeploymentModel Model { get; set; }

	[JsonProperty("raiPolicyName")]
	public string RaiPolicyName { get; set; }

	[JsonProperty("provisioningState")]
	public string ProvisioningState { get; set; }
}
