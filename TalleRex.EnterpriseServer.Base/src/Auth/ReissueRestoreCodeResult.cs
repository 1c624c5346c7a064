/*
 * Result of reissuing a restore code: a validity flag, a last-attempt flag and the new code.
 */
namespace TalleRex.EnterpriseServer.Base.Auth
{
    public class ReissueRestoreCodeResult
    {
        public bool IsValid { get; set; }
        public bool IsLastAttempt { get; set; }
        public string NewCode { get; set; }
    }
}
