using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ILicenseApi.LicenseGetAutoUpdate answers with.
    /// </summary>
    [DataContract]
    public class RESTLicenseAutoUpdate
    {
    }
}
