/*
 * Json.NET shape for an Azure Resource Manager resource-lock list: the "value" array of lock
 * items, with each lock's level and notes.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement
{
	public class AzureResourceLocks
	{
		[JsonProperty("value")]
		public AzureResourceLockItem[] Items { get; set; }
	}

	public class AzureResourceLockProperties
	{
		[JsonProperty("level")]
		public string Level { get; set; }

		[JsonProperty("notes")]
		public string Notes { get; set; }
	}
}
