namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Lightweight projection of an Exchange account containing only the fields needed by the
    /// Exchange user list panel.
    /// </summary>
    public class SimpleExchangeAccountLite
    {
        /// <summary>
        /// Same fields as SimpleExchangeAccount minus AccountName and DisplayName. Keep the two
        /// types in step when adding fields.
        /// </summary>
        public int AccountID { get; set; }
        public int ItemID { get; set; }
        public int AccountType { get; set; }
        public string TwoFactorProvider { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public bool IsO365Account { get; set; }
        public bool IsO365PasswordSynced { get; set; }
        public bool? O365WrongAccount { get; set; }
    }
}
