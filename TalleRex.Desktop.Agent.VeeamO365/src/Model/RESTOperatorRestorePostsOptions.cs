using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostOperatorRestore sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestorePostsOptions
    {
    }
}
