using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveFolderApi.OneDriveFolderCopyToFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTCopyToFolders
    {
    }
}
