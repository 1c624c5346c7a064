using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentOperatorRestore sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreToOriginalOneDriveDocuments
    {
    }
}
