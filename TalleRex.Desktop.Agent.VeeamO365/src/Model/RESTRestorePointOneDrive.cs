using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTRestorePointOneDrive.
    /// </summary>
    [DataContract]
    public class RESTRestorePointOneDrive
    {
    }
}
