using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTChannelEntity.
    /// </summary>
    [DataContract]
    public class RESTChannelEntity
    {
    }
}
