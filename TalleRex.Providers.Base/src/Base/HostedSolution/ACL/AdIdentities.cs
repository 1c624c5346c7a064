/*
 * Exposes three well-known Windows security identifiers as static properties, each building a new
 * SecurityIdentifier on every read.
 */
using System.Security.Principal;

namespace TalleRex.Providers.Base.HostedSolution.ACL
{
    public class AdIdentities
    {
        public static SecurityIdentifier EveryoneIdentity
        {
            get
            {
                // These well-known SID types need no domain, so null is passed as the domain SID.
                return new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            }
        }

        public static SecurityIdentifier AuthenticatedUsersIdentity
        {
            get
            {
                return new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            }
        }

        public static SecurityIdentifier PreWindows2000Identity
        {
            get
            {
                return new SecurityIdentifier(WellKnownSidType.BuiltinPreWindows2000CompatibleAccessSid, null);
            }
        }
    }
}
