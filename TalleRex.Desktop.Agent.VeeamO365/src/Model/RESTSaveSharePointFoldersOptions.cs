using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointFolderApi.SharePointFolderSaveFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTSaveSharePointFoldersOptions
    {
    }
}
