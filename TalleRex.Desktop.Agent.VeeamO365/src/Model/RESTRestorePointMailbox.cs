using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTRestorePointMailbox.
    /// </summary>
    [DataContract]
    public class RESTRestorePointMailbox
    {
    }
}
