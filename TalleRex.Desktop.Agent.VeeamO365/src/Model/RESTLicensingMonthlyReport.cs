using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ILicenseStatisticApi.LicenseStatisticGetLatestReport answers with.
    /// </summary>
    [DataContract]
    public class RESTLicensingMonthlyReport
    {
    }
}
