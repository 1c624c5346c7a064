using System;
using Newtonsoft.Json;

// Azure Resource Manager items named by the provider contract. Those whose ...Properties class
// stands beside them have the shape of the other ARM items here (id, name, type, location,
// properties; a sub-resource: name, properties); the rest carry no members.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices
{
    [Serializable]
    public class AzureCognitiveServicesAccountItem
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
        public AzureCognitiveServicesAccountProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureCognitiveServicesDeploymentItem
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
        public AzureCognitiveServicesDeploymentProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureMachineLearningWorkspaceItem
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
        public AzureMachineLearningWorkspaceProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureCognitiveServicesDeploymentModel
    {
    }
}
