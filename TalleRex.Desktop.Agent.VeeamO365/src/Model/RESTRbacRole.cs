using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRbacRoleApi.RbacRoleAdd answers with.
    /// </summary>
    [DataContract]
    public class RESTRbacRole
    {
    }
}
