using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ILicenseStatisticApi.LicenseStatisticApproveReport sends.
    /// </summary>
    [DataContract]
    public class RESTLicensingApproveReportOptions
    {
    }
}
