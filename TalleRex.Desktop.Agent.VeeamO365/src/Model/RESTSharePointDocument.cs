using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTSharePointDocument
    {
    }
}
