using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTBackupApplication.
    /// </summary>
    [DataContract]
    public class RESTBackupApplication
    {
    }
}
