using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostOperatorStartExportTask answers with.
    /// </summary>
    [DataContract]
    public class RESTOperatorStartExportTaskResponse
    {
    }
}
