using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsTabApi.TeamsTabRestore sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreTabsOptions
    {
    }
}
