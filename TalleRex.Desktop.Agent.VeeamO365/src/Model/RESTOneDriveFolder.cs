using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveFolderApi.OneDriveFolderGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTOneDriveFolder
    {
    }
}
