using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointFolderApi.SharePointFolderRestoreFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreFoldersConfig
    {
    }
}
