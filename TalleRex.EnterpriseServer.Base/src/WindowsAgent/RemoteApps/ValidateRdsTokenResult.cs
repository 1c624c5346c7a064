/*
 * Validation outcome flag plus the matching account id, zero by default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps
{
    public class ValidateRdsTokenResult
    {
        public bool IsValid { get; set; }
        public int AccountId { get; set; }
    }
}
