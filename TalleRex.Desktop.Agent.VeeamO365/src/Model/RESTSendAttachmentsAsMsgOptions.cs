using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointAttachmentApi.SharePointAttachmentSendAttachmentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendAttachmentsAsMsgOptions
    {
    }
}
