/*
 * Reads only "defaultAction" from a networkAcls object, and Newtonsoft ignores other keys by
 * default.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;

public class AzureCognitiveServicesNetworkAcls
{
	[JsonProperty("defaultAction")]
	public string DefaultAction { get; set; }
}
