using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ILicenseStatisticApi.LicenseStatisticGetUsage answers with.
    /// </summary>
    [DataContract]
    public class RESTLicenseUsage
    {
    }
}
