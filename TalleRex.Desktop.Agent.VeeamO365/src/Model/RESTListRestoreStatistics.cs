using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointLibraryApi.SharePointLibraryRestoreLibraryAction answers with.
    /// </summary>
    [DataContract]
    public class RESTListRestoreStatistics
    {
    }
}
