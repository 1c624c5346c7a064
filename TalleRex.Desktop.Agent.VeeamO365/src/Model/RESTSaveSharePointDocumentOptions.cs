using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentSaveDocumentAction sends.
    /// </summary>
    [DataContract]
    public class RESTSaveSharePointDocumentOptions
    {
    }
}
