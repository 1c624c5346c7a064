using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTOneDriveDocument
    {
    }
}
