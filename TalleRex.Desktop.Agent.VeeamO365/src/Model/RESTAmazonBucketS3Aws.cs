using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAmazonS3ObjectStorageApi.AmazonS3ObjectStorageGetBucket answers with.
    /// </summary>
    [DataContract]
    public class RESTAmazonBucketS3Aws
    {
    }
}
