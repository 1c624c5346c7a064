using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRbacRoleApi.RbacRoleAdd sends.
    /// </summary>
    [DataContract]
    public class RESTRbacRoleCreateModel
    {
    }
}
