/*
 * Maps the JSON fields nameAvailable, reason and message, telling whether a storage account name
 * is available, with reason and message giving detail.
 */
#region

using Newtonsoft.Json;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;

public class StorageAccountNameAvailability
{
    [JsonProperty("nameAvailable")]
    public bool NameAvailable { get; set; }

    [JsonProperty("reason")]
    public string Reason { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }
}
