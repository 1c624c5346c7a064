/*
 * Wraps the JSON "value" array of Machine Learning workspace items.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureMachineLearningWorkspaces
{
	[JsonProperty("value")]
	public AzureMachineLearningWorkspaceItem[] Items { get; set; }
}
