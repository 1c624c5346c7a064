/*
 * Describes the system-preferred MFA policy: its state, whether all users are included, and
 * include and exclude target lists, each target being an id with a group name.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SystemPreferredMfaPolicy
    {
        public SystemPreferredMfaPolicyState State { get; set; }
        public bool IncludeAllUsers { get; set; }
        public SystemPreferredMfaPolicyTarget[] IncludeTargets { get; set; }
        public SystemPreferredMfaPolicyTarget[] ExcludeTargets { get; set; }
    }

    public class SystemPreferredMfaPolicyTarget
    {
        public string Id { get; set; }
        public string GroupName { get; set; }
    }
}
