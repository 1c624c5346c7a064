using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveApi.OneDriveSendOneDriveAction sends.
    /// </summary>
    [DataContract]
    public class RESTSharePointSendAsMsgOptions
    {
    }
}
