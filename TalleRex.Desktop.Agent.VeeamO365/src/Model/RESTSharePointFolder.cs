using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointFolderApi.SharePointFolderGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTSharePointFolder
    {
    }
}
