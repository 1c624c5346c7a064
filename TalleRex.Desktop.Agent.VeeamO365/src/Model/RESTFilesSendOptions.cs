using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileSend sends.
    /// </summary>
    [DataContract]
    public class RESTFilesSendOptions
    {
    }
}
