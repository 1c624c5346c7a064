using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRestoreSessionEventApi.RestoreSessionEventGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTRestoreSessionEvent
    {
    }
}
