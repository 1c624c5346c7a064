using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointAttachmentApi.SharePointAttachmentSaveAttachmentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTSaveAttachmentsOptions
    {
    }
}
