using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostRestore sends.
    /// </summary>
    [DataContract]
    public class RESTRestorePostsOptions
    {
    }
}
