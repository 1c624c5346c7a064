using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IReportsApi.ReportsGenerateMailboxProtectionAction sends.
    /// </summary>
    [DataContract]
    public class RESTMailboxProtectionOptions
    {
    }
}
