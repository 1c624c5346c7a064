namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// The numeric values are explicit, so persisted or serialized values stay tied to the same
    /// method if members are reordered or added.
    /// </summary>
    public enum UserRestoreTypes
    {
        Email = 0,
        Sms = 1,
        // The portal's name of Sms (the code goes by text message or call).
        SmsOrCall = Sms
    }

    public class UserRestoreType
    {
        public UserRestoreTypes Type { get; set; }

        public string Address { get; set; }
    }

    public class UserTwoFactorProvider
    {
        public const string SmsCode = "SmsCode";
        public const string EmailCode = "EmailCode";
        public const string OneTimePassword = "OneTimePassword";
    }

}
