using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostOperatorStartExportTask sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorStartExportTaskOptions
    {
    }
}
