using System;
using Newtonsoft.Json;

// Azure Resource Manager items named by the provider contract. Those whose ...Properties class
// stands beside them have the shape of the other ARM items here (id, name, type, location,
// properties; a sub-resource: name, properties); the rest carry no members.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Compute
{
    [Serializable]
    public class AzureManagedDiskItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureManagedDiskProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureVirtualMachineItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureVirtualMachineProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureVmExtensionItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureVmExtensionProperties Properties { get; set; }
    }

    /// <summary>The OS disk of a virtual machine's storage profile.</summary>
    [Serializable]
    public class AzureVmOsDisk
    {
        [JsonProperty("osType")]
        public string OsType { get; set; }

        [JsonProperty("managedDisk")]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Network.AzureResourceReference ManagedDisk { get; set; }
    }
}
