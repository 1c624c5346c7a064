using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTRestorePointSite.
    /// </summary>
    [DataContract]
    public class RESTRestorePointSite
    {
    }
}
