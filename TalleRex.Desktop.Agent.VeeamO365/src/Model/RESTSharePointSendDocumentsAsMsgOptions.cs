using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentSendDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTSharePointSendDocumentsAsMsgOptions
    {
    }
}
