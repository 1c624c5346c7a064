using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAuditEmailSettingsApi.AuditEmailSettingsPrepareOAuthSignIn sends.
    /// </summary>
    [DataContract]
    public class RESTPrepareOAuthSignInRequest
    {
    }
}
