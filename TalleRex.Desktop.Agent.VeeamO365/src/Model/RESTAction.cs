using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RestOrganizationComposed.Actions.
    /// </summary>
    [DataContract]
    public class RESTAction
    {
    }
}
