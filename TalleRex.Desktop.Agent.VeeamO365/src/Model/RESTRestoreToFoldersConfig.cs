using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointFolderApi.SharePointFolderRestoreFoldersActionTo sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToFoldersConfig
    {
    }
}
