/*
 * The seven SPF check results as lowercase keyword strings; constants compile into callers, so
 * callers must be rebuilt if one changes.
 */
namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    public static class SpfResults
    {
        public const string Pass = "pass";
        public const string Fail = "fail";
        public const string SoftFail = "softfail";
        public const string Neutral = "neutral";

        // Terminal SPF failure/defer modes; never represent authorization success.
        public const string None = "none";
        public const string PermError = "permerror";
        public const string TempError = "temperror";
    }
}
