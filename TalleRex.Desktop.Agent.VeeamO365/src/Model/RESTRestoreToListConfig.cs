using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointLibraryApi.SharePointLibraryRestoreLibraryActionTo sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToListConfig
    {
    }
}
