using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointAttachmentApi.SharePointAttachmentGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTSharePointAttachment
    {
    }
}
