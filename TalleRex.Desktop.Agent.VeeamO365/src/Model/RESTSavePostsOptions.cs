using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostSave sends.
    /// </summary>
    [DataContract]
    public class RESTSavePostsOptions
    {
    }
}
