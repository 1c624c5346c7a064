using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostExport sends.
    /// </summary>
    [DataContract]
    public class RESTExportOptions
    {
    }
}
