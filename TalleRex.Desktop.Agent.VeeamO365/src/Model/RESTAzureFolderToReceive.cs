using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureObjectStorageApi.AzureObjectStorageAddFolder answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureFolderToReceive
    {
    }
}
