using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAuditEmailSettingsApi.AuditEmailSettingsPrepareOAuthSignIn answers with.
    /// </summary>
    [DataContract]
    public class RESTPrepareOAuthSignInResponse
    {
    }
}
