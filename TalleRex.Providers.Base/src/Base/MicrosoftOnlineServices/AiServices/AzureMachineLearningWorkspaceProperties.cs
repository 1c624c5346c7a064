/*
 * Properties of one Machine Learning workspace, mapped from JSON by JsonProperty names.
 * StorageAccount and KeyVault arrive as plain strings rather than nested objects.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureMachineLearningWorkspaceProperties
{
	[JsonProperty("friendlyName")]
	public string FriendlyName { get; set; }

	[JsonProperty("provisioningState")]
	public string ProvisioningState { get; set; }

	[JsonProperty("publicNetworkAccess")]
	public string PublicNetworkAccess { get; set; }

	/// <summary>
	/// Nullable, so an absent key stays null and is not mistaken for false.
	/// </summary>
	[JsonProperty("allowPublicAccessWhenBehindVnet")]
	public bool? AllowPublicAccessWhenBehindVnet { get; set; }

	[JsonProperty("storageAccount")]
	public string StorageAccount { get; set; }

	[JsonProperty("keyVault")]
	public string KeyVault { get; set; }
}
