namespace TalleRex.EnterpriseServer.Base.System;

/// <summary>
/// The reCAPTCHA settings of the sign-in pages (system settings "RecaptchaSettings"), private key
/// included; RecaptchaSettingsSafe is the form a page may see.
/// </summary>
public class RecaptchaSettings
{
    public bool Enable { get; set; }

    public string PublicKey { get; set; }

    public string PrivateKey { get; set; }

    public int AttempsCount { get; set; }

    public int RememberMinutes { get; set; }
}
