using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureObjectStorageApi.AzureObjectStorageAddFolder sends.
    /// </summary>
    [DataContract]
    public class RESTAzureFolderToSend
    {
    }
}
