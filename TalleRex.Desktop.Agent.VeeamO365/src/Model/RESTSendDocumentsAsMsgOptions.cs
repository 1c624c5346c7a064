using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentSendDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendDocumentsAsMsgOptions
    {
    }
}
