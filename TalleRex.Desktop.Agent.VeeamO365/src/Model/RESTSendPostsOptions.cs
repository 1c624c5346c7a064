using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostSend sends.
    /// </summary>
    [DataContract]
    public class RESTSendPostsOptions
    {
    }
}
