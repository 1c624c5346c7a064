using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IReportsApi.ReportsGenerateUserProtectionAction sends.
    /// </summary>
    [DataContract]
    public class RESTUserProtectionOptions
    {
    }
}
