using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveApi.OneDriveCopyToOneDriveAction sends.
    /// </summary>
    [DataContract]
    public class RESTCopyToFolder
    {
    }
}
