using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTApplication.
    /// </summary>
    [DataContract]
    public class RESTApplication
    {
    }
}
