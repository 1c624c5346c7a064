using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAuditEmailSettingsApi.AuditEmailSettingsCompleteOAuthSignIn answers with.
    /// </summary>
    [DataContract]
    public class RESTCompleteOAuthSignInResponse
    {
    }
}
