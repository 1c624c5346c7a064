using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRbacRoleApi.RbacRoleAddExcludedItems sends.
    /// </summary>
    [DataContract]
    public class RESTRbacItemComposed
    {
    }
}
