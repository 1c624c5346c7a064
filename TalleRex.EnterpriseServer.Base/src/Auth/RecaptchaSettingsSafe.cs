namespace TalleRex.EnterpriseServer.Base.Auth
{
    /// <summary>
    /// The reCAPTCHA settings a sign-in page may see: no private key.
    /// </summary>
    public class RecaptchaSettingsSafe
    {
        public bool Enable { get; set; }

        public string PublicKey { get; set; }

        public int AttempsCount { get; set; }

        public int RememberMinutes { get; set; }
    }
}
