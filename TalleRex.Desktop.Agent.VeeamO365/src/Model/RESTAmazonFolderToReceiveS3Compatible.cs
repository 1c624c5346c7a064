using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAmazonS3CompatibleObjectStorageApi.AmazonS3CompatibleObjectStorageAddFolder answers with.
    /// </summary>
    [DataContract]
    public class RESTAmazonFolderToReceiveS3Compatible
    {
    }
}
