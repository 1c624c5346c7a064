using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureObjectStorageApi.AzureObjectStorageGetContainer answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureContainer
    {
    }
}
