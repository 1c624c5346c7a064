using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentSaveDocumentAction sends.
    /// </summary>
    [DataContract]
    public class RESTSaveOneDriveDocumentOptions
    {
    }
}
