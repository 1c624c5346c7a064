using System;

namespace TalleRex.EnterpriseServer.Base.ScreenConnectHelper
{
    /// <summary>
    /// A remote-support helper instance (a row of ScreenConnectHelpers): the user it acts for, its API secret and
    /// where it was created.
    /// </summary>
    public class ScHelperBase
    {
        public int UserId { get; set; }
        public Guid InstanceId { get; set; }
        public string ApiSecret { get; set; }
        public string CreationClientIp { get; set; }
        public DateTime CreationDate { get; set; }
        public Guid CreationSessionId { get; set; }
        public int? CreationDeviceId { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>The two-factor code last sent for a helper instance, its expiry and the wrong attempts so far.</summary>
    public class ScHelperTwoFactorCode
    {
        public string TwoFactorCode { get; set; }
        public DateTime? TwoFactorCodeExpirationDate { get; set; }
        public int TwoFactorCodeAttemptsCount { get; set; }
    }

    /// <summary>The outcome of a two-factor code check; Token is set only on a match.</summary>
    public class ScHelperTwoFactorCodeResult
    {
        public ScHelperTwoFactorCodeResultCode Result { get; set; }
        public string Token { get; set; }
    }

    /// <summary>A password the helper may offer: its id and description, never its value.</summary>
    public class ScHelperPassword
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The passwords of a device's owner that the helper's user may view; Result is false when refused.</summary>
    public class ScHelperPasswordsResult
    {
        public bool Result { get; set; }
        public ScHelperPassword[] Passwords { get; set; }
    }

    /// <summary>One password's value; Result is false when refused.</summary>
    public class ScHelperPasswordResult
    {
        public bool Result { get; set; }
        public string Password { get; set; }
    }
}
