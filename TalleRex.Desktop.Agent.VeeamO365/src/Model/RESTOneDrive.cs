using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveApi.OneDriveGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTOneDrive
    {
    }
}
