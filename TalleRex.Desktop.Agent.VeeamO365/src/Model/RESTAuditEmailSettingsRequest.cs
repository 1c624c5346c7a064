using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAuditEmailSettingsApi.AuditEmailSettingsUpdate sends.
    /// </summary>
    [DataContract]
    public class RESTAuditEmailSettingsRequest
    {
    }
}
