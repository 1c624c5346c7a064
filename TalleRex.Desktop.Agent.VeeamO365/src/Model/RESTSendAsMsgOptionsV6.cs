using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentSendDocumentAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendAsMsgOptionsV6
    {
    }
}
