using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ILicenseApi.LicenseGet answers with.
    /// </summary>
    [DataContract]
    public class RESTLicense
    {
    }
}
