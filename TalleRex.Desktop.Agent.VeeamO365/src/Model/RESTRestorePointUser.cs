using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTRestorePointUser.
    /// </summary>
    [DataContract]
    public class RESTRestorePointUser
    {
    }
}
