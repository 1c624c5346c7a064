using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointLibraryApi.SharePointLibraryRestoreLibraryAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreListConfig
    {
    }
}
