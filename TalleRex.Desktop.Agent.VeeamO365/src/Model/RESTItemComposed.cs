using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTItemComposed.
    /// </summary>
    [DataContract]
    public class RESTItemComposed
    {
    }
}
