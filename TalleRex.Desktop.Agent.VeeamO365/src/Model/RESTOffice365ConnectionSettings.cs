using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RestOrganizationComposed.ExchangeOnlineSettings.
    /// </summary>
    [DataContract]
    public class RESTOffice365ConnectionSettings
    {
    }
}
