using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RESTRestoreStatistics.RestoreIssues.
    /// </summary>
    [DataContract]
    public class RESTSummaryItem
    {
    }
}
