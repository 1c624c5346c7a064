using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RestOrganizationComposed.ExchangeSettings.
    /// </summary>
    [DataContract]
    public class RESTExchangeSettings
    {
    }
}
