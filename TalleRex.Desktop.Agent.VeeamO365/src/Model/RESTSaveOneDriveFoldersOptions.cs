using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveFolderApi.OneDriveFolderSaveFoldersAction sends.
    /// </summary>
    [DataContract]
    public class RESTSaveOneDriveFoldersOptions
    {
    }
}
