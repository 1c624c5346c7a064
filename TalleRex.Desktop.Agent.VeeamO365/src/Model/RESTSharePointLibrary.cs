using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointLibraryApi.SharePointLibraryGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTSharePointLibrary
    {
    }
}
