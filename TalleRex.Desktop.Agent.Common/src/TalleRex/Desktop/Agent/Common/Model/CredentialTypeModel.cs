/*
 * A uint enum whose members copy Credential's CRED_TYPE constants, so its values cast directly to
 * and from those codes.
 */
using Credential = TalleRex.Desktop.Agent.Common.Helpers.WindowsHelpers.Credential;

namespace TalleRex.Desktop.Agent.Common.Model
{
    public enum CredentialTypeModel : uint
    {
        DomainCertificate = Credential.CRED_TYPE_DOMAIN_CERTIFICATE,
        Generic = Credential.CRED_TYPE_GENERIC,
        DomainPassword = Credential.CRED_TYPE_DOMAIN_PASSWORD
    }
}
