/*
 * Carries a minimum password length and whether complexity is enabled.
 */
namespace TalleRex.Core.Common.HostedSolution
{
    [Attributes.AutoDataContract]
    public class PasswordPolicy
    {
        public int MinLength { get; set; }
        public bool IsComplexityEnable { get; set; }
    }
}
