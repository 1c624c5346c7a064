using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ILicenseApi.LicenseInstallAction sends.
    /// </summary>
    [DataContract]
    public class RESTInstallLicenseOptions
    {
    }
}
