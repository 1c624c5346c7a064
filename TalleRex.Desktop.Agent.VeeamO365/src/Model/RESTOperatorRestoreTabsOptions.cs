using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsTabApi.TeamsTabOperatorRestore sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreTabsOptions
    {
    }
}
