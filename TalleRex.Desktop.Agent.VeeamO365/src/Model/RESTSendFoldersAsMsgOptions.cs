using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveFolderApi.OneDriveFolderSendFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendFoldersAsMsgOptions
    {
    }
}
