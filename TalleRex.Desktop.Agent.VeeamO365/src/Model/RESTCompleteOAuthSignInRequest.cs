using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAuditEmailSettingsApi.AuditEmailSettingsCompleteOAuthSignIn sends.
    /// </summary>
    [DataContract]
    public class RESTCompleteOAuthSignInRequest
    {
    }
}
