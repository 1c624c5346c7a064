using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAmazonS3CompatibleObjectStorageApi.AmazonS3CompatibleObjectStorageGetBucket answers with.
    /// </summary>
    [DataContract]
    public class RESTAmazonBucketS3Compatible
    {
    }
}
