using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveApi.OneDriveRestoreOneDriveAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToOriginal
    {
    }
}
