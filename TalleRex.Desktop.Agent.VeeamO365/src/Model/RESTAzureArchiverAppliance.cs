using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RESTObjectStorageRepositoryComposed.AzureArchiverAppliance.
    /// </summary>
    [DataContract]
    public class RESTAzureArchiverAppliance
    {
    }
}
