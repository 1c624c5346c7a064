// Stand-in for CredentialManagement.Credential (the CredentialManagement package, not served here).
// AgentAccessModel holds one; nothing reads or stores it, so it carries no members. The agent's own
// credential store is TalleRex.Desktop.Agent.Common.Services.CredentialService.
namespace CredentialManagement
{
    public class Credential
    {
    }
}
