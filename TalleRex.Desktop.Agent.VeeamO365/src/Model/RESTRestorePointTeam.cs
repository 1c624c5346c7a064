using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTRestorePointTeam.
    /// </summary>
    [DataContract]
    public class RESTRestorePointTeam
    {
    }
}
