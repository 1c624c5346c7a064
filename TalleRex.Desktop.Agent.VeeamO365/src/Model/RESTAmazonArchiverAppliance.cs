using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RESTObjectStorageRepositoryComposed.AmazonArchiverAppliance.
    /// </summary>
    [DataContract]
    public class RESTAmazonArchiverAppliance
    {
    }
}
