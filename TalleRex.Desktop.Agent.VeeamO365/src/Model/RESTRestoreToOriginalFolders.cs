using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveFolderApi.OneDriveFolderRestoreFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToOriginalFolders
    {
    }
}
