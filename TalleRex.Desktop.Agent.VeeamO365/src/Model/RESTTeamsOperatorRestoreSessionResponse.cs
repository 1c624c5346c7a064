using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileOperatorRestore answers with.
    /// </summary>
    [DataContract]
    public class RESTTeamsOperatorRestoreSessionResponse
    {
    }
}
