/*
 * Holds the SKU name, written to JSON as "name".
 */
#region

using Newtonsoft.Json;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;

public class CreateStorageAccountRequestSku
{
    [JsonProperty("name")]
    public string Name { get; set; }
}
