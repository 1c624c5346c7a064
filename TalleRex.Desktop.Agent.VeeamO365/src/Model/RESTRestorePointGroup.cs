using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTRestorePointGroup.
    /// </summary>
    [DataContract]
    public class RESTRestorePointGroup
    {
    }
}
