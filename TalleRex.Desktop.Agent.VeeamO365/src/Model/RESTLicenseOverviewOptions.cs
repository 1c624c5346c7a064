using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IReportsApi.ReportsGenerateLicenseOverviewAction sends.
    /// </summary>
    [DataContract]
    public class RESTLicenseOverviewOptions
    {
    }
}
