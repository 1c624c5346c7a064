/*
 * Read by AttemptsCounter: Enable gates IsEnded, RememberMinutes sets the cache expiry, and
 * AttempsCount is the allowed number.
 */
namespace TalleRex.EnterpriseServer
{
    public class RechaptchaSettings
    {
        public bool Enable { get; set; }
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
        public int RememberMinutes { get; set; }
        public int AttempsCount { get; set; }
    }

}
