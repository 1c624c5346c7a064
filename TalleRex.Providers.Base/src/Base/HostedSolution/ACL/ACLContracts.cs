using System;

// Result types that the provider interfaces name.
namespace TalleRex.Providers.Base.HostedSolution.ACL
{
    [Serializable]
    public class AclTestIssues
    {
    }
}
