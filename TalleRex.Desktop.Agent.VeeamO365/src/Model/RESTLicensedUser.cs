using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTLicensedUser.
    /// </summary>
    [DataContract]
    public class RESTLicensedUser
    {
    }
}
