using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>A random password by an organization's password policy (the policy's length and character counts).</summary>
    public static class PasswordGenerator
    {
        public static string GenerateRandomPassword(OrganizationPasswordSettings settings)
            => DisableUserOptionsPolicy.GeneratePassword(settings, new RandomPassword());
    }
}
