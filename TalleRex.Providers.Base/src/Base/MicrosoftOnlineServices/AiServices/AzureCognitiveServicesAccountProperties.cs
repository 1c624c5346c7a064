/*
 * Deserialization target for a Cognitive Services account's properties object. Keys are bound by
 * their JsonProperty names, and networkAcls nests a further object.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureCognitiveServicesAccountProperties
{
	[JsonProperty("provisioningState")]
	public string ProvisioningState { get; set; }

	[JsonProperty("endpoint")]
	public string Endpoint { get; set; }

	[JsonProperty("publicNetworkAccess")]
	public string PublicNetworkAccess { get; set; }

	/// <summary>
	/// Nullable, so a missing "disableLocalAuth" key stays null instead of reading as false.
	/// </summary>
	[JsonProperty("disableLocalAuth")]
	public bool? DisableLocalAuth { get; set; }

	[JsonProperty("customSubDomainName")]
	public string CustomSubDomainName { get; set; }

	[JsonProperty("networkAcls")]
	public AzureCognitiveServicesNetworkAcls NetworkAcls { get; set; }
}
