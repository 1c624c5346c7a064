using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointFolderApi.SharePointFolderSendFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTSharePointSendFoldersAsMsgOptions
    {
    }
}
