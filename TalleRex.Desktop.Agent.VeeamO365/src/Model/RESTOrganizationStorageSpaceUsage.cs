using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item of PageOfRESTOrganizationStorageSpaceUsage.
    /// </summary>
    [DataContract]
    public class RESTOrganizationStorageSpaceUsage
    {
    }
}
